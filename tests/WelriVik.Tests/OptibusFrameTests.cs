/*
 * Checks how OptiBusMessageBuilder parses reply frames. Frame builds a valid frame around a given
 * start flag and body. The tests either parse that frame or corrupt it first, and expect
 * BuildMessage to refuse the corrupted ones with BadOptiBusMessageException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriVik.optibus;
using Xunit;

namespace WelriVik.Tests
{
    public class OptibusFrameTests
    {
        // A reply frame: start flag, body, the inverted byte sum of the body as two hex digits, CR.
        internal static List<byte> Frame(string startAndBody)
        {
            var bytes = Encoding.ASCII.GetBytes(startAndBody).ToList();
            byte sum = 0;
            // The sum skips index 0, the start flag, and wraps modulo 256 in the byte. For "%01"
            // it is 0x30 + 0x31 = 0x61, which inverts to 0x9E and is appended as "9E".
            for (int i = 1; i < bytes.Count; i++) sum += bytes[i];
            bytes.AddRange(Encoding.ASCII.GetBytes(((byte)~sum).ToString("X2")));
            bytes.Add(0x0D);
            return bytes;
        }

        private static readonly OptiBusMessageBuilder Builder = new OptiBusMessageBuilder();

        [Fact]
        public void ErrorReplyCarriesItsCodeAndText()
        {
            var reply = Assert.IsType<OptiBusErrorMessageReply>(Builder.BuildMessage(Frame("%01FF050000")));
            Assert.Equal(0x05, reply.ErrorCode);
            Assert.StartsWith("\"Connection error.", reply.ErrorMessage);
        }

        [Fact]
        public void FrameWithBadChecksumOriginOrNoEndIsRefused()
        {
            var frame = Frame("%01FF050000");
            // Flips the low bit of the second checksum digit, the byte just before the CR, so the
            // checksum no longer matches.
            frame[frame.Count - 2] ^= 1;
            Assert.Throws<BadOptiBusMessageException>(() => Builder.BuildMessage(frame));
            Assert.Throws<BadOptiBusMessageException>(() => Builder.BuildMessage(Frame("*01FF050000")));
            frame = Frame("%01FF050000");
            frame.RemoveAt(frame.Count - 1);
            Assert.Throws<BadOptiBusMessageException>(() => Builder.BuildMessage(frame));
        }
    }
}
