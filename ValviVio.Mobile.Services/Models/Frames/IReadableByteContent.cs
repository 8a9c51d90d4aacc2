/*
 * Contract for reading typed values out of a byte buffer at a bit offset, with most offsets
 * defaulting to 0. Ten readers follow the try pattern, returning success plus an out value;
 * TryReadTimeSpan, TryReadID and TryReadIPAddress return nothing.
 */
using ValviVio.Mobile.Services.Models.Translation;
using System;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public interface IReadableByteContent
    {
        bool TryReadshort(out short value, int bitOffset = 0);

        bool TryReadString(out string value, int bitOffset = 0);

        bool TryReadLongString(out string value, int bitOffset = 0);

        bool TryReadUshort(out ushort value, int bitOffset = 0);

        bool TryReadByte(out byte value, int bitOffset = 0, int bitWidth = 0);

        bool TryReadUInt(out uint intValue, int bitOffset = 0);

        /// <summary>
        /// Here the length comes before bitIndex, and neither parameter has a default.
        /// </summary>
        bool TryReadEnumValue(out byte enumValue, int lenght, int bitIndex);

        bool TryReadFirmwareVersion(out string value);

        bool TryReadEEpromValue(out byte strValue, int bitOffset);

        void TryReadTimeSpan(out TimeSpan bytevalue);

        bool TryReadFloat32(out float floatValue, int bitOffset = 0);

        void TryReadID(out string strValue, int bitOffset = 0);

        void TryReadIPAddress(out string strValue);
    }
}
