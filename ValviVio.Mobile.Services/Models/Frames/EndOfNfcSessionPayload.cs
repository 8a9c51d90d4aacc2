/*
 * Payload of the end-of-NFC-session system message. It has no fields and always serializes to an
 * empty array, whatever bytes it was built from.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class EndOfNfcSessionPayload : BasePayload
    {
        public EndOfNfcSessionPayload(byte[] payloadBytes)
            : base(payloadBytes)
        {
        }

        public EndOfNfcSessionPayload()
        { }

        public override byte[] GeneratePayload()
        {
            var payload = new List<byte>();

            return payload.ToArray();
        }
    }
}
