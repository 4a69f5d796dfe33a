using System.Collections.Generic;
using System.Text;

namespace WelriVik.optibus
{
    /// <summary>
    /// Tells the stick's firmware loader that every flash data packet has been sent and the image
    /// is to be checked and kept: "&lt;CMT" then "CMT&gt;" and a carriage return, with no payload,
    /// in the form of the configure ("&lt;CFG ... CFG&gt;") and data ("&lt;DAT ... DAT&gt;") frames.
    /// </summary>
    public class OptiStick_BootloadeFlashCommitMessage : OptiBusRequestMessage
    {
        public OptiStick_BootloadeFlashCommitMessage(int cmd) : base(cmd, 0)
        {
            // The frame holds no command characters, so the type is the one given.
            UpdateMessageType(cmd);

            Message = new List<byte>(Encoding.UTF8.GetBytes("<CMT"));
            Message.AddRange(Encoding.UTF8.GetBytes("CMT>\r"));
        }
    }
}
