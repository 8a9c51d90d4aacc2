using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// The frames every device job rests on, built and parsed by the project's own classes.
    /// </summary>
    public class FrameTests
    {
        [Fact]
        public void NitooParameterReadRequestBytes()
        {
            var parameter = new Parameter { ReadCode = "0xB104", Index = "27" };
            var message = new NitooMessage();
            message.SetReadingCommand(parameter.MakeReadCommand());

            var bytes = message.GetBytes(5).ToArray();

            // gateway, header (transport layer, id 5), Nitoo key, read + tunnelling, payload
            Assert.Equal(new byte[] { 0x00, 0x25, 0x02, 0x3F, 0x00, 0xFF, 0xFF, 0xF0, 0xB1, 0x04, 27, 0 }, bytes);
        }

        [Fact]
        public void NitooReplyParsedToItsValue()
        {
            var message = MessageFactory.Create(new byte[] { 0xA7, 0x02, 0xBF, 0x00, 0xFF, 0xFF, 0xF0, 0xB1, 0x05, 27, 0, 0x2C, 0x01 });

            var nitoo = Assert.IsType<NitooMessage>(message);
            Assert.Equal(7, nitoo.Header.CorrelationId);
            Assert.True(((NitooPayload)nitoo.Payload).TryReadUshort(out var value));
            Assert.Equal(300, value);

            // A four-byte reply holds its value after the function and extended command, whatever
            // the function's size bits say.
            var shortReply = (NitooMessage)MessageFactory.Create(new byte[] { 0xA7, 0x02, 0xBF, 0x00, 0xFF, 0xFF, 0xF0, 0xF1, 0x05, 0x2C, 0x01 });
            Assert.True(((NitooPayload)shortReply.Payload).TryReadUshort(out value));
            Assert.Equal(300, value);
        }

        [Fact]
        public void NitooErrorReplyReadsNoValue()
        {
            var message = (NitooMessage)MessageFactory.Create(new byte[] { 0xA1, 0x02, 0xBF, 0x00, 0xFF, 0xFF, 0xF0, 0xB1, 0x05, 0xFF, 0xFF });

            Assert.False(((NitooPayload)message.Payload).TryReadUshort(out var value));
            Assert.Equal(0, value);
        }

        [Fact]
        public void CpReadRequestAndReply()
        {
            var request = new CPMessage();
            request.SetReadingCommand(1, 43);
            Assert.Equal(new byte[] { 0x00, 0x22, 0x04, 0x3F, 0x00, 0x6D, 0xF1, 1, 43 }, request.GetBytes(2).ToArray());

            var reply = MessageFactory.Create(new byte[] { 0xA2, 0x04, 0xBF, 0x00, 0x59, 0xF1, 0xE8, 0x03 });

            var cp = Assert.IsType<CPMessage>(reply);
            Assert.True(((CPPayload)cp.Payload).TryReadUshort(out var value));
            Assert.Equal(1000, value);
        }

        [Fact]
        public void NfcBlockReplyKeepsItsDataBytes()
        {
            var reply = MessageFactory.Create(new byte[] { 0xA3, 0x05, 0xBF, 0x00, 0x10, 0x20, 0x30, 0x40 });

            var nfc = Assert.IsType<NfcMessage>(reply);
            Assert.Equal(3, nfc.Header.CorrelationId);
            Assert.Equal(new byte[] { 0x10, 0x20, 0x30, 0x40 }, ((NfcPayload)nfc.Payload).RawContentResult);
        }

        [Fact]
        public void NfcMemoryFloatReadByItsWidth()
        {
            var equipment = new EquipmentConfigurationService(null, null, null, null, null);

            Assert.True(equipment.TryReadValue(new ClusterParameter { DataType = "DT_64_bit_float" }, new NfcReadableContent(System.BitConverter.GetBytes(2.5)), out var value));
            Assert.Equal("2.5", value);
        }

        [Fact]
        public void NfcReplyWithExceptionIsRefused()
        {
            Assert.ThrowsAny<System.Exception>(() => MessageFactory.Create(new byte[] { 0xA3, 0x05, 0xBF, 0x08 }));
        }
    }
}
