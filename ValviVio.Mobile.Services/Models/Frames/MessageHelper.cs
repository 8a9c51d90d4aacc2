/*
 * Serializes a Message into the byte list sent to the gateway: five fixed header bytes followed by
 * the payload bytes, if there is a payload.
 */
using System.Collections.Generic;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using Newtonsoft.Json;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public static class MessageHelper
    {
        public static List<byte> GetBytes(this Message message, byte correlationId)
        {
            // These five bytes always come first and in this order, and the correlation id reaches
            // the frame only through the header byte.
            var bytes = new List<byte>
            {
                message.GatewayByte,
                message.Header.GetHeaderByte(correlationId),
                message.GetApplicationKeyByte(),
                message.GetServicesByte(),
                message.GetExceptionByte(),
            };

            if (message.Payload != null)
            {
                bytes.AddRange(message.Payload.GeneratePayload());
            }

            return bytes;
        }
    }
}
