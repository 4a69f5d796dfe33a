using System.Linq;
using System.Text;
using WelriVik.optibus;
using Xunit;
using static WelriVik.Tests.OptibusFrameTests;

namespace WelriVik.Tests
{
    // Built directly from the message classes while OptiBusMessageBuilder is not in the build yet.
    public class OptibusMessageTests
    {
        private static byte[] Bytes(OptiBusMessage message) => message.GetMessageBytes();

        private static int Type(OptiBusMessage message) => message.GetMessageType();

        [Fact]
        public void ParameterReadAsksByIndexesAndReadsValueAndLimits()
        {
            var request = new OptiBus_Get_ParameterMessage(0x07, 0x01, 0, 30, 0);
            Assert.Equal(Frame("*0107001E00"), Bytes(request).ToList());

            var reply = new OptiBus_Get_ParameterMessageReply(Frame("%0107001E00" + "FFF6" + "01F4" + "8000" + "0102"));
            Assert.Equal(Type(request), Type(reply));
            Assert.Equal((0, 30, 0), (reply.Index1, reply.Index2, reply.Index3));
            Assert.Equal((0xFFF6, 500, 0x8000), (reply.ParameterValue, reply.UpperLimit, reply.LowerLimit));
            Assert.Equal((1, 2), (reply.getBoundary, reply.getDisplaySymbol));
        }

        [Fact]
        public void ErrorOrShortReplyIsNotReadAsAParameterValue()
        {
            Assert.Throws<BadOptiBusMessageException>(() => new OptiBus_Get_ParameterMessageReply(Frame("%01FF080000")));
            Assert.Throws<BadOptiBusMessageException>(() => new OptiBus_Get_ParameterMessageReply(Frame("%0107001E00FFF601F4")));
        }

        [Fact]
        public void ParameterWriteSendsTheValueAndIsAcknowledged()
        {
            var request = new OptiBus_Set_ParameterMessage(0x08, 0x01, 0, 30, 0, Encoding.ASCII.GetBytes("1001"));
            Assert.Equal(Frame("*0108001E001001"), Bytes(request).ToList());

            var ack = new OptiBus_Set_ParameterMessageReply(Frame("%0108001E001001"));
            Assert.Equal(Type(request), Type(ack));
        }

        [Fact]
        public void FirmwareLineGoesOutWithOneCrAndItsEchoPairsWithIt()
        {
            var line = new OptiBus_DriveFirmware_Message(":0300300002337A1E\r");
            Assert.Equal(Encoding.ASCII.GetBytes(":0300300002337A1E\r"), Bytes(line));

            var echo = new OptiBus_DriveFirmware_Message_Reply(Encoding.ASCII.GetBytes(":0300300002337A1E\r").ToList());
            Assert.Equal(Type(line), Type(echo));
            Assert.Throws<BadOptiBusMessageException>(() => new OptiBus_DriveFirmware_Message_Reply(Encoding.ASCII.GetBytes(":\r").ToList()));
        }
    }
}
