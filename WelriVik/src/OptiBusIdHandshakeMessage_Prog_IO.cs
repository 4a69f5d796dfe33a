/*
 * Passes StartFlagProgIo and three zeros to the base handshake constructor, ahead of the two
 * caller-supplied random numbers.
 */
using WelriVik.optibus;

namespace WelriVik
{
    public class OptiBusIdHandshakeMessage_Prog_IO : OptiBusIdHandshakeMessage_SetStartFlag
    {
        public OptiBusIdHandshakeMessage_Prog_IO(int randNum1, int randNum2) : base(OptiBusMessage.StartFlagProgIo,
                                                                                    0, 0, 0, randNum1, randNum2)
        {
        }
    }
}
