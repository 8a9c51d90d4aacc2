/*
 * Reads typed values from a raw NFC byte buffer behind IReadableByteContent, decoding from the
 * start of the buffer. TryReadUshort and TryReadFloat32 report a short buffer as false. The other
 * readers index the buffer directly, so a buffer too short for them throws.
 */
using ValviVio.Mobile.Services.Helpers;
using System;

namespace ValviVio.Mobile.Services.Models.Frames.NFC
{
    public class NfcReadableContent : IReadableByteContent
    {
        private readonly byte[] _byteContent;

        public NfcReadableContent(byte[] content)
        {
            _byteContent = content;
        }

        /// <summary>
        /// Returns the whole first byte.
        /// </summary>
        public bool TryReadByte(out byte value, int bitOffset = 0, int bitWidth = 0)
        {
            value = _byteContent[0];
            return true;
        }

        public bool TryReadUInt(out uint intValue, int bitOffset = 0)
        {
            // Uses platform byte order, so on little-endian 01 00 00 00 gives 1. Fewer than four
            // bytes throws.
            intValue = BitConverter.ToUInt32(new byte[] { _byteContent[0], _byteContent[1], _byteContent[2], _byteContent[3] }, 0);
            return true;
        }

        /// <summary>
        /// With two or more bytes, the first two are read as Int16 in platform order, for example
        /// FE FF gives -2 on little-endian.
        /// </summary>
        public bool TryReadshort(out short value, int bitOffset = 0)
        {
            // One-byte values, such as switches and 8-bit integers, are read as that byte.
            value = _byteContent.Length < 2 ? _byteContent[0] : BitConverter.ToInt16(new byte[] { _byteContent[0], _byteContent[1] }, 0);
            return true;
        }

        /// <summary>
        /// Eight bytes are a 64-bit float. A buffer shorter than four bytes makes the conversion
        /// throw; that case is reported as false with a value of zero.
        /// </summary>
        public bool TryReadFloat32(out float floatValue, int bitOffset = 0)
        {
            try
            {
                // Eight bytes are read as a double and narrowed. Other lengths of four or more use
                // the first four bytes as a single.
                floatValue = _byteContent.Length == 8 ? (float)BitConverter.ToDouble(_byteContent, 0) : BitConverter.ToSingle(_byteContent, 0);
                return true;
            }
            catch (Exception)
            {

                floatValue = 0;
                return false;
            }
        }

        public bool TryReadString(out string value, int bitOffset = 0)
        {
            // The first byte as decimal text, for example 0x2A gives 42.
            value = _byteContent[0].ToString();
            return true;
        }

        public bool TryReadUshort(out ushort value, int bitOffset = 0)
        {
            if (_byteContent.Length < 2)
            {
                value = 0;
                return false;
            }
            // Platform byte order with no swap, unlike LuminosityPayload: 2C 01 gives 300 on
            // little-endian.
            value = BitConverter.ToUInt16(new byte[] { _byteContent[0], _byteContent[1] }, 0);
            return true;
        }

        public bool TryReadLongString(out string value, int bitOffset = 0)
        {
            // NUL characters at either end are trimmed after the ASCII conversion.
            value = AsciiConverterHelper.ASCII8ToString(_byteContent).Trim(new Char());
            return true;
        }

        public bool TryReadEnumValue(out byte enumValue, int lenght, int bitIndex)
        {

            // Shifts the first byte right by bitIndex, then keeps lenght low bits. For example,
            // 0b10110100 with bitIndex 2 and lenght 3 gives 0b101 = 5.
            var enumByte = _byteContent[0];
            int mask = 0;
            if (bitIndex != 0)
            {
                enumByte = (byte)(enumByte >> bitIndex);
            }
            // Builds a mask of lenght ones, e.g. 3 gives 0b111. A length of zero gives mask 0 and
            // a result of 0.
            for (int i = 0; i < lenght; i++)
            {
                mask <<= 1;
                mask++;
            }
            enumValue = (byte)(enumByte & mask);
            return true;
        }

        public bool TryReadFirmwareVersion(out string value)
        {
            value = string.Empty;
            return true;
        }

        public bool TryReadEEpromValue(out byte strValue, int bitOffset)
        {
            strValue = 0;
            return true;
        }

        public void TryReadTimeSpan(out TimeSpan bytevalue)
        {
            // Hours, minutes and seconds come from bytes 2, 3 and 4. Bytes 0 and 1 are not read,
            // and fewer than five bytes throws.
            bytevalue = new TimeSpan(_byteContent[2], _byteContent[3], _byteContent[4]);
        }

        public void TryReadID(out string strValue, int bitOffset = 0)
        {
            // Decimal text of the first byte only.
            strValue = _byteContent[0].ToString();
        }

        public void TryReadIPAddress(out string strValue)
        {
            // Hex of every byte with the dashes removed, e.g. 0A 00 00 01 gives 0A000001.
            strValue = BitConverter.ToString(_byteContent).Replace("-", string.Empty);
        }
    }
}
