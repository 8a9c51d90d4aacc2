/*
 * Builds NFC read and write request payloads from Type, Address, Blocks and ValueToSend. When
 * built from bytes, it exposes the raw reply as RawContentResult.
 */
using System.Collections.Generic;
using ValviVio.Mobile.Services.Enums.Frames.NFC;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class NfcPayload : BasePayload
    {
        public NfcPayload()
        {
        }

        public NfcPayload(byte[] payloadBytes)
        {
            _payloadBytes = payloadBytes;
        }

        public PayloadType Type { get; set; }
        public ushort Address { get; set; }
        public ushort Blocks { get; set; }
        /// <summary>
        /// This is null unless the byte[] constructor was used.
        /// </summary>
        public byte[] RawContentResult => _payloadBytes;
        public byte[] ValueToSend { get; set; }

        public override byte[] GeneratePayload()
        {
            // Any type other than the three cases below produces only the type byte.
            var payload = new List<byte>{(byte)Type};
            switch (Type)
            {
                case PayloadType.ReadSingleBlock:
                    payload.AddRange(BytesFromUshort(Address));
                    break;
                case PayloadType.ReadMultiBlock:
                    payload.AddRange(BytesFromUshort(Address));
                    payload.AddRange(BytesFromUshort(Blocks));
                    break;
                case PayloadType.WriteSingleBlock:
                    payload.AddRange(BytesFromUshort(Address));
                    payload.AddRange(ValueToSend);
                    break;
            }

            return payload.ToArray();
        }

        private byte[] BytesFromUshort(ushort number)
        {
            // Swaps BitConverter's output so that, on a little-endian device, the high byte goes
            // first: address 0x0102 becomes 01 02.
            var rawBytes = System.BitConverter.GetBytes(number);
            return new[] { rawBytes[1], rawBytes[0] };
        }

        private readonly byte[] _payloadBytes;
    }
}
