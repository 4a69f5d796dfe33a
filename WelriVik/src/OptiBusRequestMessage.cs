using WelriVik.optibus;

namespace WelriVik
{
    /// <summary>
    /// This is an implementation class for OptiBus messages
    /// </summary>
    public class OptiBusRequestMessage : OptiBusMessage
    {
        /// <summary>
        /// Protected, so only derived request types can be instantiated; arguments pass unchanged.
        /// </summary>
        protected OptiBusRequestMessage(int cmd, int addr) : base(cmd, addr) { }
    }
}
