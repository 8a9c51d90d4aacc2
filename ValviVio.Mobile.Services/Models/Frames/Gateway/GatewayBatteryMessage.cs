/*
 * Battery information message. It is built empty for sending, or parsed from received bytes, where
 * everything after the first four bytes becomes a GatewayBatteryPayload.
 */
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Helpers;
using AsciiMessageHelper = ValviVio.Mobile.Services.Helpers.AsciiConverterHelper;

namespace ValviVio.Mobile.Services.Models.Frames.Gateway
{
    public class GatewayBatteryMessage : Message
    {
        /// <summary>
        /// TransportLayerService and Payload are left as the base constructor set them.
        /// </summary>
        public GatewayBatteryMessage() : base()
        {
            Header.Layer = Layer.Application;
            ApplicationKey = ApplicationKey.Battery;
            ApplicationLayerService = ApplicationLayerService.Information;
            MessageException = MessageException.Ack;
        }

        public GatewayBatteryMessage(byte[] receivedBytes) : base(receivedBytes)
        {
            ApplicationKey = ApplicationKey.Battery;
            DeserializePayload(receivedBytes);
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // With four bytes or fewer, Payload keeps its previous value. For a 6-byte frame,
            // bytes 4 and 5 become the payload.
            if (receivedBytes.Length > 4)
            {
                var payloadBytes = receivedBytes.Skip(4).ToArray();
                Payload = new GatewayBatteryPayload(payloadBytes);
            }
        }
    }
}
