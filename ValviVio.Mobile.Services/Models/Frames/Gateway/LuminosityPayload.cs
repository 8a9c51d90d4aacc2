/*
 * Decodes a luminosity payload. The first byte is the function code and the second, when present,
 * an extended command. TryReadUshort reads the first two bytes with the first byte as the high
 * byte.
 */
using System;

namespace ValviVio.Mobile.Services.Models.Frames.Gateway
{
    public class LuminosityPayload : BasePayload
    {
        public enum FunctionCode : byte
        {
            WithValue = 0xF1,
            Without = 0xB1,
            OnCommand = 0x01,
            OffCommand = 0x02
        }

        public enum ExtendedCommandCode : byte
        {
            Write = 3,
            Read = 4,
            Answer = 5,
        }

        private readonly byte[] _payload;

        /// <summary>
        /// An empty array throws here when index 0 is read.
        /// </summary>
        public LuminosityPayload(byte[] payloadBytes) : base(payloadBytes)
        {
            Function = (FunctionCode)payloadBytes[0];
            // With a single byte, ExtendedCommand stays at 0, which matches no named member.
            if (payloadBytes.Length > 1)
            {
                ExtendedCommand = (ExtendedCommandCode)payloadBytes[1];
            }
            _payload = payloadBytes;
        }

        public FunctionCode Function { get; set; }

        public ExtendedCommandCode ExtendedCommand { get; set; }

        public bool TryReadUshort(out ushort value)
        {
            if (_payload.Length < 2)
            {
                value = 0;
                return false;
            }
            // The bytes are swapped before BitConverter, so on a little-endian platform 0x01 0x2C
            // gives 0x012C = 300.
            value = BitConverter.ToUInt16(new byte[] { _payload[1], _payload[0] }, 0);
            return true;
        }

        public override byte[] GeneratePayload()
        {
            throw new NotImplementedException();
        }
    }
}
