/*
 * Handshake request whose frame starts with the ':' flag, passing zero command, address and device
 * number.
 */
namespace WelriVik.optibus
{
    public class OptiBusIdHandshakeMessage_Prog_IO : OptiBusIdHandshakeMessage_SetStartFlag
    {
        public OptiBusIdHandshakeMessage_Prog_IO(int randNum1, int randNum2) : base(StartFlagProgIo, 0, 0, 0, randNum1, randNum2)
        {
        }
    }
}
