/*
 * Application-layer write message under the system key that ends an NFC session. The outgoing form
 * carries an EndOfNfcSessionPayload and sets Ack. The received form sets the key, and its payload
 * step reads no bytes.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Helpers;
using AsciiMessageHelper = ValviVio.Mobile.Services.Helpers.AsciiConverterHelper;

namespace ValviVio.Mobile.Services.Models.Frames.Gateway
{
    public class EndOfNfcSessionMessage : Message
    {
        public EndOfNfcSessionMessage() : base()
        {
            Header.Layer = Layer.Application;
            ApplicationKey = ApplicationKey.Systeme;
            ApplicationLayerService = ApplicationLayerService.EndOfNfcSession;
            TransportLayerService = TransportLayerService.Write;
            MessageException = MessageException.Ack;
            Payload = new EndOfNfcSessionPayload();
        }

        /// <summary>
        /// Runs after the base constructor has handled the received bytes, then forces
        /// ApplicationKey to Systeme.
        /// </summary>
        public EndOfNfcSessionMessage(byte[] receivedBytes) : base(receivedBytes)
        {
            ApplicationKey = ApplicationKey.Systeme;
            DeserializePayload(receivedBytes);
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
        }
    }
}
