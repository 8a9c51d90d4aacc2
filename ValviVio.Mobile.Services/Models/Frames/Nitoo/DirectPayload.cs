/*
 * A payload that emits a prepared byte array unchanged; GeneratePayload returns the very instance
 * passed in, so later changes to that array show up in the frame.
 */
using ValviVio.Mobile.Services.Enums;

namespace ValviVio.Mobile.Services.Models.Frames.Nitoo
{
    internal class DirectPayload : BasePayload
    {
        private readonly byte[] _payload;

        public DirectPayload(byte[] directPayload)
        {
            _payload = directPayload;
        }

        public override byte[] GeneratePayload()
        {
            return _payload;
        }
    }
}
