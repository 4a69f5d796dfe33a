/*
 * Builds a fixed request frame whose first byte is the caller's start flag and whose last byte is
 * the shared end flag, then marks it as a drive firmware message.
 */
namespace WelriVik
{
    public class OptiBusIdHandshakeMessage_SetStartFlag : OptiBusRequestMessage
    {
        public OptiBusIdHandshakeMessage_SetStartFlag(byte StartFlag, int cmd, int addr, int deviceNum, int randNum1,
            int randNum2) : base(cmd, addr)
        {
            Message = new System.Collections.Generic.List<byte> {StartFlag, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x32, 0x46, 0x45, optibus.OptiBusMessage.EndFlag};
            UpdateMessageType();
            IsDriveFirmwareMessage = true;
        }
    }
}
