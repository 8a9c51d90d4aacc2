/*
 * Luminosity information message using the Read transport service. For received frames, the first
 * four bytes are dropped and the rest is parsed as a LuminosityPayload.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using System.Linq;

namespace ValviVio.Mobile.Services.Models.Frames.Gateway
{
    public class LuminosityMessage : Message
    {
        public LuminosityMessage() : base()
        {
            Header.Layer = Layer.Application;
            ApplicationKey = ApplicationKey.Luminosity;
            ApplicationLayerService = Enums.Frames.ApplicationLayerService.Information;
            TransportLayerService = TransportLayerService.Read;
            MessageException = MessageException.Ack;
        }

        public LuminosityMessage(byte[] receivedBytes) : base(receivedBytes)
        {
            ApplicationKey = ApplicationKey.Luminosity;
            DeserializePayload(receivedBytes);
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // Frames of four bytes or fewer leave Payload unset, so LuminosityPayload, which reads
            // index 0 in its constructor, never gets an empty array from here.
            if (receivedBytes.Length > 4)
            {
                var payloadBytes = receivedBytes.Skip(4).ToArray();
                Payload = new LuminosityPayload(payloadBytes);
            }
        }
    }
}
