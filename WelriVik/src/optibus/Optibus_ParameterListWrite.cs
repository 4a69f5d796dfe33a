namespace WelriVik.optibus
{
    /// <summary>
    /// Writes a list of values from the given indexes on: the frame of a single parameter write with the data (four
    /// ASCII hex characters a value) between index3 and the checksum.
    /// </summary>
    public class Optibus_ParameterListWrite : OptiBus_Set_ParameterMessage
    {
        public Optibus_ParameterListWrite(int cmd, int addr, int index1, int index2, int index3, byte[] data) : base(cmd, addr, index1, index2, index3, data)
        {
        }
    }
}
