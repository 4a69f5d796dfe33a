using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Reply to the remote unlock special command (sub-command 0x05), 12 bytes: the sub-command
    /// echoed at bytes 5-6, then the stick's lock state after the action as two ASCII hex digits
    /// at bytes 7-8, in the values of OptistickSmartRemoteUnLock (3 locked, 4 unlocked).
    /// </summary>
    public class OptistickRemoteUnlockReply : OptiStick_SpecialCommandsMessageReply
    {
        readonly int MessageLength = 12;

        public OptistickRemoteUnlockReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != this.MessageLength)
                throw new BadOptiBusMessageException();
        }

        public OptistickSmartRemoteUnLock LockState
        {
            get { return (OptistickSmartRemoteUnLock)AsciiBytesToInt(new byte[] { Message[7], Message[8] }, 16); }
        }
    }
}
