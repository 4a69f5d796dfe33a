/*
 * Builds a fourteen-byte handshake frame with a fixed body between the caller's start flag and the
 * carriage return, and marks it as a drive firmware message. The StartFlag parameter hides the
 * inherited field of that name, so the caller's flag goes first.
 */
using System.Collections.Generic;

namespace WelriVik.optibus
{
    public class OptiBusIdHandshakeMessage_SetStartFlag : OptiBusRequestMessage
    {
        public OptiBusIdHandshakeMessage_SetStartFlag(byte StartFlag, int cmd, int addr, int deviceNum, int randNum1,
            int randNum2) : base(cmd, addr)
        {
            Message = new List<byte>()
            {
                StartFlag, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x32, 0x46, 0x45, EndFlag
            };

            UpdateMessageType();
            IsDriveFirmwareMessage = true;
        }
    }
}
