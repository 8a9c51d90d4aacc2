/*
 * Models a system-key message that carries a bridge status payload. The outgoing constructor sets
 * the application layer and the system key. The receiving constructor lets Message parse the
 * header and services, then wraps the bytes after the four-byte prefix in a BridgePayload.
 */
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class BridgeMessage : Message
    {
        public BridgeMessage()
        {
            this.Header.Layer = Layer.Application;
            this.ApplicationKey = ApplicationKey.Systeme;
        }

        public BridgeMessage(byte[] receivedBytes)
            : base(receivedBytes)
        {
            this.ApplicationKey = ApplicationKey.Systeme;

            this.DeserializePayload(receivedBytes);
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // More than five bytes guarantees at least two payload bytes for BridgePayload to
            // read. For a six-byte frame, bytes 4 and 5 become the command and the value.
            if (receivedBytes.Length > 5)
            {
                var payload = receivedBytes.Skip(4).ToArray();

                this.Payload = new BridgePayload(payload);
            }
        }
    }
}
