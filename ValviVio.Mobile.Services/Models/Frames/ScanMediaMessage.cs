/*
 * Builds an outgoing Systeme application-layer ScanMedia request that asks for an acknowledgement.
 * It also parses a received frame by setting the Systeme key and wrapping the bytes after the
 * four-byte prefix in a ScanMediaPayload.
 */
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class ScanMediaMessage : Message
    {
        /// <summary>
        /// This constructor attaches no payload, and unlike LaserMessage it sets Ack rather than
        /// UsePayload.
        /// </summary>
        public ScanMediaMessage()
        {
            this.Header.Layer = Layer.Application;
            this.ApplicationKey = ApplicationKey.Systeme;
            this.ApplicationLayerService = ApplicationLayerService.ScanMedia;
            this.MessageException = MessageException.Ack;
        }

        public ScanMediaMessage(byte[] receivedBytes)
            : base(receivedBytes)
        {
            this.ApplicationKey = ApplicationKey.Systeme;

            this.DeserializePayload(receivedBytes);
        }

        /// <summary>
        /// A frame of four bytes or fewer leaves Payload null.
        /// </summary>
        protected override void DeserializePayload(byte[] receivedBytes)
        {
            if (receivedBytes.Length > 4)
            {
                var payload = receivedBytes.Skip(4).ToArray();

                this.Payload = new ScanMediaPayload(payload);
            }
        }
    }

}
