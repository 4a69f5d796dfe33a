using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// One line of a drive firmware file, sent as it is: an Intel hex record (":...") for the
    /// control board or an S-record ("S...") for the power board, ended by CR. A CR left on the
    /// line by a CR LF file is dropped first, so each frame ends in exactly one CR. The line has
    /// its own checksum, so none is added.
    /// </summary>
    public class OptiBus_DriveFirmware_Message : OptiBusRequestMessage
    {
        public OptiBus_DriveFirmware_Message(string message) : base(0, 0)
        {
            Message = new List<byte>(GetAsciiBytes(message.TrimEnd('\r')));
            Message.Add(EndFlag);

            // The type is read from bytes 3 and 4 as for every frame; the drive echoes the line,
            // so its reply carries the same type.
            UpdateMessageType();
            IsDriveFirmwareMessage = true;
        }
    }
}
