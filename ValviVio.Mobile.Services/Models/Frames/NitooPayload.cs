/*
 * Builds outgoing Nitoo payloads and parses replies. For sending, GeneratePayload writes the 0xFF
 * 0xFF prefix and Channel, then either the custom command or the function, extended command and
 * optional parameter number and value, guided by flags that the property setters raise. For
 * receiving, the byte[] constructor keeps the reply and the Try readers index into it, treating
 * 0xFF 0xFF in bytes 2–3 as an error. The parameterless constructor leaves that array null, so the
 * readers need the byte[] constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviVio.Mobile.Services.Helpers;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class NitooPayload : BasePayload, IReadableByteContent
    {
        public enum FunctionCode : byte
        {
            WithValue = 0xF1,
            Without = 0xB1,
            OnCommand = 0x01,
            OffCommand = 0x02,
            DeviceDescriptionResponse = 0xF0
        }

        public enum ExtendedCommandCode : byte
        {
            Write = 0x03,
            Read = 0x04,
            Answer = 0x05,
            DeviceDescriptionResponse = 0x02,
        }

        /// <summary>
        /// Defaults to AllChannel, 0xF0.
        /// </summary>
        public byte Channel { get; set; } = AllChannel;

        private readonly byte[] _idNitoo = new byte[] { 0xff, 0xff};

        public NitooPayload() { }
        public NitooPayload(byte[] payloadBytes) : base(payloadBytes) {
            // An empty array throws here, and a one-byte array leaves ExtendedCommand unset.
            Function = payloadBytes[0];
            if (payloadBytes.Length > 1)
            {
                ExtendedCommand = payloadBytes[1];
            }

            _payload = payloadBytes;
        }

        public byte Function { get; set; }
        public byte ExtendedCommand
        {
            get => _extendedCommand;
            set
            {
                _extendedCommand = value;
                _extendedCommandHasBeenSet = true;
            }
        }

        public short ParameterNumber
        {
            get => _parameterIndex;
            set
            {
                _parameterIndex = value;
                _indexHasBeenSet = true;
            }

        }

        public short ParameterValue
        {
            get => _parameterValue;
            set
            {
                _parameterValue = value;
                _valueHasBeenSet = true;
            }
        }

        public byte[] CustomCommand {
            get => _customCommand;
            set
            {
                _customCommand = value;
                _commandHasbeenSet = true;
            }
        }

        public override byte[] GeneratePayload()
        {
            var generatePayload = new List<byte>();
            generatePayload.AddRange(_idNitoo);
            generatePayload.Add(Channel);
            // With a custom command, Function and ExtendedCommand are written before it only when
            // ExtendedCommand was assigned, and the parameter fields are ignored.
            if (_commandHasbeenSet)
            {
                if (_extendedCommandHasBeenSet)
                {
                    generatePayload.Add(Function);
                    generatePayload.Add(ExtendedCommand);
                }
                generatePayload.AddRange(CustomCommand);
              
            }
            else
            {
                generatePayload.Add(Function);
                // Function codes up to 0x03, such as OnCommand and OffCommand, end the frame after
                // four bytes.
                if (Function <= 0x03)
                {
                    return generatePayload.ToArray();
                }

                generatePayload.Add(ExtendedCommand);

                // Parameters go low byte first on a little-endian device, so Function 0xB1,
                // ExtendedCommand 0x04 and ParameterNumber 0x0103 give FF FF F0 B1 04 03 01.
                if (_indexHasBeenSet)
                {
                    generatePayload.AddRange(GenerateLsbBytes(ParameterNumber));
                }

                if (_valueHasBeenSet)
                {
                    generatePayload.AddRange(GenerateLsbBytes(ParameterValue));
                }
            }

            return generatePayload.ToArray();
        }
        private readonly byte[] _payload;
        private short _parameterValue;
        private short _parameterIndex;
        private byte[] _customCommand;
        /// <summary>
        /// The property setters raise these flags and nothing clears them, so assigning 0 still
        /// adds the field.
        /// </summary>
        private bool _valueHasBeenSet;
        private bool _indexHasBeenSet;
        private byte _extendedCommand;
        private bool _extendedCommandHasBeenSet;
        private bool _commandHasbeenSet;

        /// <summary>
        /// Returns false with zero on an error reply. Replies shorter than five bytes take bytes 2
        /// and 3, after the function and extended command; longer ones take bytes 4 and 5.
        /// </summary>
        public bool TryReadUshort(out ushort value, int bitOffset = 0)
        {
           
            if (IsError())
            {
                 value= 0;
                 return false;
            }
            // The six-byte reply F1 05 03 01 34 12 reads bytes 4 and 5, giving 0x1234 on a
            // little-endian device.
            if (_payload.Length < 5)
            {
                value= BitConverter.ToUInt16(new []{_payload[2] , _payload[3]},0);
            }
            else
            {
                value= BitConverter.ToUInt16(new []{_payload[4] , _payload[5]},0);
            }

            return true;
        }
        
        /// <summary>
        /// Uses the same byte positions as TryReadUshort, read as a signed value.
        /// </summary>
        public bool TryReadshort(out short value, int bitOffset = 0)
        {
            if (IsError())
            {
                 value= 0;
                 return false;
            }

            if (_payload.Length < 5)
            {
                value= BitConverter.ToInt16(new []{_payload[2] , _payload[3]},0);
            }
            else
            {
                value= BitConverter.ToInt16(new []{_payload[4] , _payload[5]},0);
            }
            return true;
        }

        public bool TryReadString(out string value, int bitOffset = 0)
        {
            if (IsError())
            {
                value = string.Empty;
                return false;
            }
          
            // Hex of byte 4 then byte 5, so 0x00, 0x14 give "0014"; the reply needs at least six
            // bytes.
            value = _payload[4].ToString("X2") + _payload[5].ToString("X2"); 
            return true;
        }
        
        public bool TryReadLongString(out string value, int bitOffset = 0)
        {
            
            if (IsError())
            {
                value = string.Empty;
                return false;
            }
          
            // Eight hex digits from bytes 4 to 7 in order, so 00 11 00 01 gives "00110001".
            value = _payload[4].ToString("X2") + _payload[5].ToString("X2") + _payload[6].ToString("X2") + _payload[7].ToString("X2"); 
            
            return true;
        }

        public bool TryReadByte(out byte value, int bitOffset = 0, int bitWidth = 0)
        {
            if (IsError())
            {
                value = 0;
                return false;
            }
            // Reads byte 2 for replies under five bytes, else byte 4, as TryReadUshort does.
            if (_payload.Length < 5)
            {
                value = _payload[2];
            }
            else
            {
                value = _payload[4];
            }
            
            return true;
        }

        public bool TryReadUInt(out uint intValue, int bitOffset = 0)
        {
            intValue = 0;
            return false;
        }

        public bool TryReadEnumValue(out byte enumValue, int lenght, int bitIndex)
        {
            enumValue = 0;
            return true;
        }

        public void TryReadTimeSpan(out TimeSpan bytevalue)
        {
            // Bytes 2, 3 and 4 become hours, minutes and seconds, with no error check, so 0x01,
            // 0x1E, 0x00 give 01:30:00.
            bytevalue = new TimeSpan(_payload[2], _payload[3], _payload[4]);
        }
        
        public bool TryReadReference(out byte[] reference)
        {
            // Matches a reply with Function 0xF0 and ExtendedCommand 0x02 of at least eight bytes,
            // and returns everything after the first two bytes.
            if (_payload.Length >= 8 && Function == 0xF0 && ExtendedCommand == 0x02)
            {
                reference = _payload.Skip(2).ToArray();
                return true;
            }
            reference = null;
            return false;
        }

        public bool TryReadFirmwareVersion(out string value)
        {
            // Byte 5 gives the part before the dot and byte 4 the part after, padded to two
            // digits; if ReadBCD returns 1 and 5, the text is "1.05".
            value = $"{ByteHelper.ReadBCD(_payload[5])}.{ByteHelper.ReadBCD(_payload[4]).ToString("00")}";
            return true;
        }

        public bool TryReadEEpromValue(out byte strValue, int bitOffset)
        {
            // Takes byte 4 as is, without the error check.
            strValue = _payload[4];
            return true;
        }

        public override bool IsError()
        {
            // The reply needs at least four bytes.
            return _payload[2] == 0xFF && _payload[3] == 0xFF;
        }

        public bool TryReadFloat32(out float floatValue, int bitOffset = 0)
        {
            floatValue = 0;
            return false;
        }


        public byte[] GetBytes()
        {
            // Drops the first four bytes, while GetDataBytes below drops only the function and
            // extended command.
            return _payload.Skip(4).ToArray();
        }

        public byte[] GetDataBytes()
        {
            return _payload.Skip(2).ToArray();
        }


        public void TryReadID(out string strValue, int bitOffset = 0)
        {
            // Bytes 5 then 4, the reverse of TryReadString, so 0x14, 0x00 in bytes 4 and 5 give
            // "0014".
            strValue = _payload[5].ToString("X2") + _payload[4].ToString("X2");
        }
        private byte[] GenerateLsbBytes(short value)
        {
            return BitConverter.GetBytes(value);
        }

        public const short TypeParameterNumber = 0x0100;
        public const short FirmwareParameterNumber = 0x0103;
        public const short Type2ParameterNumber = 0x0200;
        /// <summary>
        /// Shift binds tighter than |, so this is 0xB104, Without then Read, which matches the
        /// high-byte function split in NitooMessageParameter. DefaultWriteCommand is 0xF103.
        /// </summary>
        public const ushort DefaultReadCommand = 0xB1 << 8 | 0x04;
        public const ushort DefaultWriteCommand = 0xF1 << 8 | 0x03;
        public const ushort GetDescriptionCommand = 0x70 << 8 | 0x01;
        public const ushort SizeMask = 0xC0;
        public const byte LightningVariantCode = 0x01;
        public const byte AllChannel = 0xF0;

        public void TryReadIPAddress(out string strValue)
        {
            throw new NotSupportedException();
        }
    }
}
