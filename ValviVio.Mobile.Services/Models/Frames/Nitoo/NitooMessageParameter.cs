/*
 * Holds a Nitoo function code, an extended command code and an optional parameter index. Setting
 * the combined 16-bit code splits it into the two single-byte codes.
 */
using System;
using System.Text;

namespace ValviVio.Mobile.Services.Models.Frames.Nitoo
{
    public class NitooMessageParameter
    {
        private byte _functionCode;
        private byte _extendedCommandCode;

        private ushort _functionAndCommandCode;
        private short _index;

        public short Index
        {
            get => _index;
            set
            {
                // HasIndex turns true on any assignment, even 0, and is never reset.
                _index = value;
                HasIndex = true;
            }

        }
        public bool HasIndex { get; private set; } 

        public ushort FunctionAndCommandCode
        {
            get => _functionAndCommandCode;
            set
            {
                _functionAndCommandCode = value;
                var functionAndCommandCodeBytes = BitConverter.GetBytes(_functionAndCommandCode);
                // On a little-endian device the high byte is the function code, so 0xB104 gives
                // FunctionCode 0xB1 and ExtendedCommand 0x04.
                _functionCode = functionAndCommandCodeBytes[1];
                _extendedCommandCode = functionAndCommandCodeBytes[0];
            }
        }
        public byte FunctionCode => _functionCode;
        public byte ExtendedCommand => _extendedCommandCode;

        public NitooMessageParameter()
        {

        }
    }
}
