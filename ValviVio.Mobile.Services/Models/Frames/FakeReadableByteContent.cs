/*
 * Reads values from a single string instead of raw bytes. Only the short, ushort, uint and
 * TimeSpan readers work, by parsing the whole string; every other reader throws
 * NotSupportedException, and the bitOffset arguments are ignored.
 */
using System;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class FakeReadableByteContent : IReadableByteContent
    {
        /// <summary>
        /// Set once by the constructor; every working reader parses this same text.
        /// </summary>
        private string _value;
        public FakeReadableByteContent(string value)
        {
            _value = value;
        }

        public bool TryReadByte(out byte value, int bitOffset = 0, int bitWidth = 0)
        {
            throw new NotSupportedException();
        }

        public bool TryReadEEpromValue(out byte strValue, int bitOffset)
        {
            throw new NotSupportedException();
        }

        public bool TryReadEnumValue(out byte enumValue, int lenght, int bitIndex)
        {
            throw new NotSupportedException();
        }

        public bool TryReadFirmwareVersion(out string value)
        {
            throw new NotSupportedException();
        }

        public bool TryReadFloat32(out float floatValue, int bitOffset = 0)
        {
            throw new NotSupportedException();
        }

        public void TryReadID(out string strValue, int bitOffset = 0)
        {
            throw new NotSupportedException();
        }

        public void TryReadIPAddress(out string strValue)
        {
            throw new NotSupportedException();
        }

        public bool TryReadLongString(out string value, int bitOffset = 0)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// short.TryParse turns "-42" into -42 and returns true, while "40000" is out of range and
        /// returns false with value 0.
        /// </summary>
        public bool TryReadshort(out short value, int bitOffset = 0)
        {
            return short.TryParse(_value, out value);
        }

        public bool TryReadString(out string value, int bitOffset = 0)
        {
            throw new NotSupportedException();
        }

        public void TryReadTimeSpan(out TimeSpan bytevalue)
        {
            // Unlike the TryParse readers, unparsable text throws FormatException here; "14:05:30"
            // gives 14h 5m 30s, and any date part is dropped.
            var parsed = DateTime.Parse(_value);
            bytevalue = new TimeSpan(parsed.Hour, parsed.Minute, parsed.Second);
        }

        public bool TryReadUInt(out uint intValue, int bitOffset = 0)
        {
            // A negative input such as "-1" fails here and returns false with intValue 0.
            return uint.TryParse(_value, out intValue);
        }

        public bool TryReadUshort(out ushort value, int bitOffset = 0)
        {
            return ushort.TryParse(_value, out value);
        }
    }
}
