/*
 * Read request for version information under the system key. In a reply, the bytes after the first
 * four are parsed as a VersionPayload.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using System;
using System.Linq;
using ValviVio.Mobile.Services.Helpers;
using AsciiMessageHelper = ValviVio.Mobile.Services.Helpers.AsciiConverterHelper;

namespace ValviVio.Mobile.Services.Models.Frames.Gateway
{
    /// <summary>
    /// Message demandant les informations constructeurs de la passerelle NFC
    /// </summary>
    public class VersionMessage : Message
    {
        public VersionMessage() : base()
        {
            Header.Layer = Layer.Application;
            ApplicationKey = ApplicationKey.Systeme;
            TransportLayerService = TransportLayerService.Read;
            ApplicationLayerService = ApplicationLayerService.Version;
            MessageException = MessageException.Ack;
        }

        /// <summary>
        /// For received frames: the base constructor handles the bytes first, then the key is
        /// forced to Systeme before the payload is parsed.
        /// </summary>
        public VersionMessage(byte[] receivedBytes) : base(receivedBytes)
        {
            ApplicationKey = ApplicationKey.Systeme;
            DeserializePayload(receivedBytes);
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // Frames of four bytes or fewer leave Payload as the base left it; a 10-byte frame
            // gives a 6-byte payload.
            if (receivedBytes.Length > 4)
            {
                var payloadBytes = receivedBytes.Skip(4).ToArray();

                Payload = new VersionPayload(payloadBytes);
            }
        }
    }
}
