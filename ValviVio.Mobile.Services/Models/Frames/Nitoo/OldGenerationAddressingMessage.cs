/*
 * Builds a Nitoo transport-layer write message whose three-byte payload packs a block address and
 * a DirectAddressingType into two bytes plus their sum; DeserializePayload always throws.
 */
using System;
using ValviVio.Mobile.Services.Enums.Frames;

namespace ValviVio.Mobile.Services.Models.Frames.Nitoo
{
    public class OldGenerationAddressingMessage : Message
    {
        private byte[] _directPayload;

        private const byte GGMask = 0x03;

        private const byte ParityMask = 0x04;

        public OldGenerationAddressingMessage(short blocAddress,  DirectAddressingType directAddressingType)
        {
            Header.Layer = Layer.Transport;
            ApplicationKey = ApplicationKey.IrNitooStd;
            ApplicationLayerService = ApplicationLayerService.Tunnelling;
            TransportLayerService = TransportLayerService.Write;
            _directPayload = new byte[3];
            var blocAddressBytes = BitConverter.GetBytes(blocAddress);
            // These are the low two bits of the address's low byte, and values 1 or 2 also add
            // ParityMask to byte 0.
            var blocAddressLModu4 = BitConverter.GetBytes(blocAddressBytes[0] & GGMask)[0];
            _directPayload[0] = BitConverter.GetBytes((byte)directAddressingType + blocAddressLModu4)[0];
            if (blocAddressLModu4 == 0x02 || blocAddressLModu4 == 0x01)
            {
                _directPayload[0] = BitConverter.GetBytes(_directPayload[0] + ParityMask)[0] ;
            }

            // For address 0x0105, the low byte 0x05 shifts to 0x01 and the high byte 0x01 shifts
            // to 0x40, so byte 1 is 0x41, and byte 0 is the type value plus 1 plus 4.
            _directPayload[1] = BitConverter
                .GetBytes(BitConverter.GetBytes(blocAddressBytes[0] >> 2)[0] +
                          BitConverter.GetBytes(blocAddressBytes[1] << 6)[0])[0];

            // The sum of bytes 0 and 1 keeps only its low byte, so 0xC0 + 0x41 gives 0x01.
            _directPayload[2] = BitConverter.GetBytes(_directPayload[0] + _directPayload[1])[0];
            Payload = new DirectPayload(_directPayload);
        }
        protected override void DeserializePayload(byte[] receivedBytes)
        {
            throw new NotSupportedException();
        }
    }
}
