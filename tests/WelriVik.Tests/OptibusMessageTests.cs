/*
 * Checks each kind of request the builder makes against the exact frame expected. The matching
 * reply frame is then fed back through BuildMessage, to see it parsed into its typed reply with
 * its fields read out and the same message type as the request. Frame from OptibusFrameTests adds
 * the checksum and CR, so only the start flag and body are written here.
 */
using System.Linq;
using System.Text;
using WelriVik.optibus;
using Xunit;
using static WelriVik.Tests.OptibusFrameTests;

namespace WelriVik.Tests
{
    // Requests built and replies parsed by OptiBusMessageBuilder, as the connection does.
    public class OptibusMessageTests
    {
        private static readonly OptiBusMessageBuilder Builder = new OptiBusMessageBuilder();

        private static byte[] Bytes(OptiBusMessage message) => message.GetMessageBytes();

        private static int Type(OptiBusMessage message) => message.GetMessageType();

        [Fact]
        public void ParameterReadAsksByIndexesAndReadsValueAndLimits()
        {
            var request = Builder.ReadParameterValue(0x01, 0, 30, 0);
            Assert.Equal(Frame("*0107001E00"), Bytes(request).ToList());

            // Four groups of four hex digits follow the echoed request body. As the asserts show,
            // the value and limits stay unsigned (0xFFF6, not -10), and the last group splits into
            // boundary 1 and display symbol 2.
            var reply = Assert.IsType<OptiBus_Get_ParameterMessageReply>(Builder.BuildMessage(Frame("%0107001E00" + "FFF6" + "01F4" + "8000" + "0102")));
            Assert.Equal(Type(request), Type(reply));
            Assert.Equal((0, 30, 0), (reply.Index1, reply.Index2, reply.Index3));
            Assert.Equal((0xFFF6, 500, 0x8000), (reply.ParameterValue, reply.UpperLimit, reply.LowerLimit));
            Assert.Equal((1, 2), (reply.getBoundary, reply.getDisplaySymbol));
        }

        [Fact]
        public void ErrorOrShortReplyIsNotReadAsAParameterValue()
        {
            // An error frame comes back as an error reply whatever was asked, so the reply type
            // follows the frame and not the request.
            Assert.IsType<OptiBusErrorMessageReply>(Builder.BuildMessage(Frame("%01FF080000")));
            // The same read reply, cut off after the upper limit, is refused rather than read with
            // missing fields.
            Assert.Throws<BadOptiBusMessageException>(() => Builder.BuildMessage(Frame("%0107001E00FFF601F4")));
        }

        [Fact]
        public void ParameterWriteSendsTheValueAndIsAcknowledged()
        {
            // The value bytes go into the frame as given, after the three indexes; here they are
            // the ASCII text "1001".
            var request = Builder.WriteSingleParameterValue(0x01, 0, 30, 0, Encoding.ASCII.GetBytes("1001"));
            Assert.Equal(Frame("*0108001E001001"), Bytes(request).ToList());

            var ack = Assert.IsType<OptiBus_Set_ParameterMessageReply>(Builder.BuildMessage(Frame("%0108001E001001")));
            Assert.Equal(Type(request), Type(ack));
        }

        [Fact]
        public void StickRemoteUnlockReplyCarriesTheLockState()
        {
            // Stick replies start with ','. The final two digits 04 and 03 give unlocked and
            // locked, and a frame without them is refused.
            Assert.Equal(OptistickSmartRemoteUnLock.IsUnlocked, Assert.IsType<OptistickRemoteUnlockReply>(Builder.BuildMessage(Frame(",FFE90504"))).LockState);
            Assert.Equal(OptistickSmartRemoteUnLock.IsLocked, Assert.IsType<OptistickRemoteUnlockReply>(Builder.BuildMessage(Frame(",FFE90503"))).LockState);
            Assert.Throws<BadOptiBusMessageException>(() => Builder.BuildMessage(Frame(",FFE905")));
        }

        [Fact]
        public void FirmwareLineGoesOutWithOneCrAndItsEchoPairsWithIt()
        {
            // A firmware line gets no start flag and no checksum added, only one CR.
            var line = Builder.Firmware_Program_IOMessage(":0300300002337A1E");
            Assert.Equal(Encoding.ASCII.GetBytes(":0300300002337A1E\r"), Bytes(line));

            var echo = Assert.IsType<OptiBus_DriveFirmware_Message_Reply>(Builder.BuildMessage(Encoding.ASCII.GetBytes(":0300300002337A1E\r").ToList()));
            Assert.Equal(Type(line), Type(echo));
            Assert.Throws<BadOptiBusMessageException>(() => Builder.BuildMessage(Encoding.ASCII.GetBytes(":\r").ToList()));
        }
    }
}
