/*
 * Parses the handshake reply and accepts 16- or 18-byte frames. Each property reads its field from
 * fixed hex ASCII offsets when called: device number at 5-6, random number at 7-10, and drive type
 * at 11-12. In the 18-byte form, the drive type bytes are combined with 13-14 through
 * DriveCode.GetCorrectDriveCode. Malformed hex reads as 0 rather than throwing.
 */
using System.Collections.Generic;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Screens;

namespace WelriVik.optibus
{
    internal class OptiBusIdHandshakeMessageReply : OptiBusMessageReply
    {
        private const int OldSize = 16;
        private const int NewSize = 18;

        internal OptiBusIdHandshakeMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != OldSize && Message.Count != NewSize)
            {
                throw new BadOptiBusMessageException();
            }
        }

        internal int GetDeviceNumber
        {
            get { return AsciiBytesToInt(new[] {Message[5], Message[6]}, 16); }
        }

        internal int GetDriveType
        {
            get
            {
                if (Message.Count == OldSize)
                    return AsciiBytesToInt(new[] {Message[11], Message[12]}, 16);
                // E.g. upper 0x21 and lower 0x05 give 0x2105; upper 0x05 with lower 0x02 gives
                // 0x05F2; upper 0x05 with any other lower gives 0x05; an upper byte outside
                // 0x00-0x2F gives -1.
                if (Message.Count == NewSize)
                    return DriveCode.GetCorrectDriveCode(AsciiBytesToInt(new[] {Message[11], Message[12]}, 16),
                        AsciiBytesToInt(new[] {Message[13], Message[14]}, 16));
                throw new BadOptiBusMessageException();
            }
        }

        /// <summary>
        /// will lookup drive in the drive look-up table, and get enum
        /// </summary>
        internal DriveTypeEnum GetDriveTypeEnum
        {
            get { return new Parameter_Helper().GetDriveTypeEnum(GetDriveType); }
        }

        internal int GetRandomNumber
        {
            get
            {
                return AsciiBytesToInt(new[] {Message[7], Message[8], Message[9], Message[10]}, 16);
            }
        }
    }
}
