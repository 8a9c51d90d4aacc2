using ValviVio.Mobile.Services.Enums.Frames;
using System;
using System.Linq;

namespace ValviVio.Mobile.Services.Models.Frames
{
    /// <summary>
    /// CPMessage class describes a CP message (request or response)
    /// </summary>
    public class CPMessage : Message
    {
        /// <summary>
        /// Default instance constructor.
        /// </summary>
        public CPMessage()
        {
            // A new outgoing CP frame is a transport-layer tunnelling message.
            Header.Layer = Layer.Transport;
            ApplicationKey = ApplicationKey.IrCP;
            ApplicationLayerService = ApplicationLayerService.Tunnelling;
        }


        /// <summary>
        /// The base constructor reads the header first; the payload is then taken from the same
        /// bytes.
        /// </summary>
        public CPMessage(byte[] receivedBytes) : base(receivedBytes)
        {
            ApplicationKey = ApplicationKey.IrCP;
            DeserializePayload(receivedBytes);
        }

        public void SetReadingCommand(byte table, byte offset)
        {
            TransportLayerService = TransportLayerService.Read;
            Payload = new CPPayload
            {
                IrCode = 241,
                ParameterValue1 = table,
                ParameterValue2 = offset,
            };
        }


        public void SetWrittingCommand(CPPayload.IrCodeValue irCode)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new CPPayload
            {
                IrCode = (byte)irCode
            };
        }

        public void SetWrittingCommandWithValue(byte irWriteCode, short value, byte channel)
        {
            TransportLayerService = TransportLayerService.Write;
            // BitConverter follows machine byte order: on little-endian, 0x0102 gives
            // ParameterValue1 0x02 and ParameterValue2 0x01.
            var valueBytes = BitConverter.GetBytes(value);
            Payload = new CPPayload
            {
                IrCode = irWriteCode,
                ParameterValue1 = valueBytes[0],
                ParameterValue2 = valueBytes[1],
                Channel = channel
            };
        }

        /// <summary>
        /// Byte 0 is the IR code and byte 1, if present, the default value; later bytes are ignored
        /// and an empty array throws.
        /// </summary>
        public void SetWrittingCommandWithPayloadDefinition(byte[] payload)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new CPPayload
            {
                IrCode = payload[0],
            };
            if (payload.Length > 1)
            {
                ((CPPayload)Payload).DefaultValue[0] = payload[1];
            }
        }
        public void SetWrittingCommandWithPayload(byte[] payload)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new CPPayload
            {
                
            };
        }
        public void SetWrittingCommandWithPayload(byte irWriteCode, byte[] payload)
        {
            TransportLayerService = TransportLayerService.Write;
            Payload = new CPPayload
            {
                IrCode = irWriteCode,
               
            };
        }

        /// <summary>
        /// Deserialize the message payload
        /// </summary>
        /// <param name="receivedBytes">Message returned from Gateway</param>
        protected override void DeserializePayload(byte[] receivedBytes)
        {
            // The first 4 bytes precede the payload; a frame of 4 bytes or fewer keeps the
            // previous Payload.
            if (receivedBytes.Length > 4)
            {
                var payloadBytes = receivedBytes.Skip(4).ToArray();
                Payload = new CPPayload(payloadBytes);
            }
        }
    }
}
