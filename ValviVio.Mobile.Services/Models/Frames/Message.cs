/*
 * Base for all frames. It holds the header, gateway byte, payload, application key, services and
 * exception code, and returns each as a byte for serialization. The receiving constructor parses
 * byte 0 as the header and byte 2 as the services byte, so received arrays need at least three
 * bytes. Subclasses then set their own key and call their own DeserializePayload, which the base
 * constructor does not call.
 */
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public abstract class Message
    {
        public byte GatewayByte { get; set; }
        public Header Header { get; set; }
        public BasePayload Payload { get; set; }
        public ApplicationKey ApplicationKey { get; set; }
        public TransportLayerService TransportLayerService { get; set; }
        public ApplicationLayerService ApplicationLayerService { get; set; }
        public MessageException MessageException { get; set; }

        protected abstract void DeserializePayload(byte[] receivedBytes);

        protected Message()
        {
            GatewayByte = 0;
            this.Header = new Header();
        }

        protected Message(byte[] receivedBytes)
        {
            GatewayByte = 0;
            this.Header = new Header(receivedBytes[0]);

            DeserializeServices(receivedBytes);
        }

        /// <summary>
        /// Adds the two service values. The transport service uses bits 6 and 7 and the application
        /// service bits 0 to 5, as DeserializeServices masks them, so the sum matches the packed
        /// byte when each value stays within its own bits.
        /// </summary>
        public byte GetServicesByte()
        {
            return (byte)((byte)this.ApplicationLayerService + (byte)this.TransportLayerService);
        }

        public byte GetExceptionByte()
        {
            return (byte)this.MessageException;
        }

        public byte GetApplicationKeyByte()
        {
            return (byte)this.ApplicationKey;
        }

        private void DeserializeServices(byte[] receivedBytes)
        {
            // Byte 1 is not read here; it is the application key that MessageFactory switches on.
            byte servicesByte = receivedBytes[2];

            byte transportLayerServiceMask = (byte)0xC0;
            byte applicationLayerServiceMask = (byte)0x3F;

            this.ApplicationLayerService =
                (ApplicationLayerService)(byte)(servicesByte & applicationLayerServiceMask);

            this.TransportLayerService =
                (TransportLayerService)(byte)(servicesByte & transportLayerServiceMask);
        }
    }
}
