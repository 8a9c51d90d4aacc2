/*
 * Builds laser frames to send and parses received ones. The parameterless and Laser constructors
 * both mark the message as a Systeme application-layer Laser write that uses its payload, and the
 * Laser constructor then attaches a LaserPayload. The byte-array constructor keeps the Systeme key
 * and rebuilds the payload from the bytes after the four-byte prefix.
 */
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class LaserMessage : Message
    {
        public LaserMessage()
        {
            MakeMessage();
        }

        public LaserMessage(Laser laser)
        {
            MakeMessage();

            // The payload is attached after MakeMessage, which sets only header and service fields
            // and leaves Payload alone.
            Payload = new LaserPayload(laser);
        }

        public LaserMessage(byte[] receivedBytes)
            : base(receivedBytes)
        {
            ApplicationKey = ApplicationKey.Systeme;
            DeserializePayload(receivedBytes);
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // The four-byte prefix is skipped so that Laser1 is taken from the first payload byte.
            if (receivedBytes.Length > 4)
            {
                Payload = new LaserPayload(receivedBytes.Skip(4).ToArray());
            }
        }

        private void MakeMessage()
        {
            this.Header.Layer = Layer.Application;
            ApplicationKey = ApplicationKey.Systeme;
            ApplicationLayerService = ApplicationLayerService.Laser;
            TransportLayerService = TransportLayerService.Write;
            MessageException = MessageException.UsePayload;
        }
    }

}
