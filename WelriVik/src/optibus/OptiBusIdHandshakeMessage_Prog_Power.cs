/*
 * Handshake request whose frame starts with the 'S' flag, passing zero command, address and device
 * number.
 */
namespace WelriVik.optibus
{   
    public class OptiBusIdHandshakeMessage_Prog_Power : OptiBusIdHandshakeMessage_SetStartFlag
    {
        public OptiBusIdHandshakeMessage_Prog_Power(int randNum1, int randNum2) : base(StartFlagProgPower, 0, 0, 0, randNum1, randNum2)
        {
        }
    }
}
