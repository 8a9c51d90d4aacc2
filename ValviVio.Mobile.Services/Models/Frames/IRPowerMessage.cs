/*
 * Models the system message for IR power. Both outgoing constructors run MakeMessage, which sets
 * the application layer, the system key, write transport, the IR power service and the UsePayload
 * exception code. The constructor that takes a power value also attaches an IRPowerPayload. The
 * receiving constructor lets Message parse the header and services, then decodes the bytes after
 * the four-byte prefix.
 */
using System.Linq;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class IRPowerMessage : Message
    {
        public IRPowerMessage()
        {
            MakeMessage();
        }

        public IRPowerMessage(IRPower power)
        {
            MakeMessage();

            Payload = new IRPowerPayload(power);
        }

        public IRPowerMessage(byte[] receivedBytes)
            : base(receivedBytes)
        {
            ApplicationKey = ApplicationKey.Systeme;
            DeserializePayload(receivedBytes);
        }

        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // More than four bytes guarantees at least one payload byte for IRPowerPayload to
            // read.
            if (receivedBytes.Length > 4)
            {
                var payload = receivedBytes.Skip(4).ToArray();

                this.Payload = new IRPowerPayload(payload);
            }
        }

        private void MakeMessage()
        {
            this.Header.Layer = Layer.Application;
            ApplicationKey = ApplicationKey.Systeme;
            TransportLayerService = TransportLayerService.Write;
            ApplicationLayerService = ApplicationLayerService.IRPower;
            MessageException = MessageException.UsePayload;
        }
    }

}
