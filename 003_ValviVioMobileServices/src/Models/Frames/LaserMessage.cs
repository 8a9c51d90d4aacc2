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
            // Unlike the other messages, the whole frame, prefix included, is passed to the
            // payload, so Laser1 is taken from the header byte.
            if (receivedBytes.Length > 0)
            {
                Payload = new LaserPayload(receivedBytes);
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
