/*
 * Packs and unpacks the first frame byte: bit 7 holds the direction, bits 4 and 5 the layer, and
 * the low four bits the correlation id.
 */
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class Header
    {
        private static byte _directionMask = (byte)0x80;
        private static byte _layerMask = (byte)0x30;
        private static byte _correlationIdMask = (byte)0xF;

        private byte _correlationId = new byte();

        public Header()
        {
        }

        public Header(byte headerByte)
        {
            this.Direction = (Direction)(byte)(_directionMask & headerByte);
            this.Layer = (Layer)(byte)(_layerMask & headerByte);
            this._correlationId = (byte)(_correlationIdMask & headerByte);
        }

        public Direction Direction { get; set; }
        public Layer Layer { get; set; }
        public byte CorrelationId
        {
            get
            {
                return _correlationId;
            }
        }

        /// <summary>
        /// Stores the given id, so CorrelationId reflects the last call, and adds the three parts
        /// together. The sum matches the packed byte when each part stays within its own bits; for
        /// example, 0x80 + 0x10 + 3 gives 0x93.
        /// </summary>
        public byte GetHeaderByte(byte correlationId)
        {
            _correlationId = correlationId;

            return (byte)((byte)this.Direction + (byte)this.Layer + correlationId);
        }
    }
}
