/*
 * Builds and reads payloads for the IR CP protocol. GeneratePayload merges the IR code with the
 * data bit into the second byte and chooses the preamble from the code's range. It then appends
 * either the two parameter bytes, with the write form merging the channel into the last byte, or
 * the default value followed by the channel. Incoming payloads keep their raw bytes, and the
 * TryRead methods decode fixed positions of that array, mostly bytes 2 to 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValviVio.Mobile.Services.Models.Frames
{
    public class CPPayload : BasePayload, IReadableByteContent
    {
        /// <summary>
        /// First byte of an outgoing payload; BitSwapping only ever assigns SendLow or SendHigh.
        /// </summary>
        public enum PreambleValue : byte
        {
            SendLow = 0x65,
            SendHigh = 0x6D,
            Readback = 0x59,
            TypeResponse = 0x89,
        }

        private enum ChannelValue : byte
        {
            AllChanels = (byte)240,
        }

        /// <summary>
        /// ORed into the IR code by BitSwapping, which sets the top bit of the code byte.
        /// </summary>
        public enum DataYvalue : byte
        {
            DefaultValue = 0x80,
        }
        public enum IrCodeValue : byte
        {
            /// <summary>
            /// GeneratePayload compares IrCode with 241 (Read) to choose the read layout over the
            /// write layout.
            /// </summary>
            ManualOverrideOn = 10,
            ManualOverrideOff = 11,

            Read = 241,
        }

        /// <summary>
        /// Holds the received bytes and stays null on instances made with the parameterless
        /// constructor, so the TryRead methods throw on such instances.
        /// </summary>
        private readonly byte[] _payload;
        /// <summary>
        /// Set only by the parameterless constructor; a payload built from bytes keeps 0, so
        /// BitSwapping leaves its IR code unchanged.
        /// </summary>
        private readonly DataYvalue _dataY;

        public const byte _deviceReferenceTable = 0;
        public const byte _deviceReferenceOffset = 0;

        public const byte _firmwareTable = 0;
        public const byte _firmwareOffset = 2;

        /// <summary>
        /// Keeps the low seven bits of the received IR byte, and is also the limit (127) that
        /// separates SendLow from SendHigh.
        /// </summary>
        private const byte _irwritemask = 0x7F;

        public PreambleValue Preamble { get; private set; }
        public byte IrCode { get; set; }
        public byte Channel { get; set; }
        public byte? ParameterValue1 { get; set; }
        public byte? ParameterValue2 { get; set; }
        /// <summary>
        /// Taken from byte 1 without masking, so it equals the IR byte including its top bit.
        /// </summary>
        public byte? CorrelationId { get; private set; }
        /// <summary>
        /// Written after the preamble and code byte whenever either parameter value is missing.
        /// </summary>
        private byte[] _defaultValue = { 0x01 };
        public byte[] DefaultValue { get => _defaultValue; set => _defaultValue = value; }

        /// <summary>
        /// Outgoing setup: sets the data bit to 0x80 and the channel to 240, the same value as
        /// AllChanels.
        /// </summary>
        public CPPayload()
        {
            _dataY = DataYvalue.DefaultValue;
            Channel = 240;
        }

        public CPPayload(byte[] payloadBytes)
           : base(payloadBytes)
        {
            _payload = payloadBytes;

            // Fields are filled only when their bytes exist. Two bytes give the IR code; four also
            // give the correlation id and both parameters. Shorter arrays leave these at 0 or
            // null.
            if (payloadBytes.Length >= 2)
            {
                IrCode = (byte)(payloadBytes[1] & _irwritemask);
            }

            if (payloadBytes.Length >= 4)
            {
                CorrelationId = payloadBytes[1];
                ParameterValue1 = payloadBytes[2];
                ParameterValue2 = payloadBytes[3];
            }
        }

        /// <summary>
        /// BitConverter uses the platform byte order; on a little-endian machine, bytes 0x34 and
        /// 0x12 give 0x1234.
        /// </summary>
        public bool TryReadUshort(out ushort value, int bitOffset = 0)
        {
            value = BitConverter.ToUInt16(new byte[] { _payload[2], _payload[3] }, 0);
            return true;
        }

        public bool TryReadshort(out short value, int bitOffset = 0)
        {
            value = BitConverter.ToInt16(new byte[] { _payload[2], _payload[3] }, 0);
            return true;
        }

        /// <summary>
        /// Formats bytes 4 and 5 as four uppercase hex digits; for example, 0x0A and 0xFF give
        /// "0AFF".
        /// </summary>
        public bool TryReadString(out string value, int bitOffset = 0)
        {
            value = _payload[4].ToString("X2") + _payload[5].ToString("X2");
            return true;
        }
        /// <summary>
        /// Uses the same hex formatting as TryReadString, but over bytes 2 and 3.
        /// </summary>
        public bool TryReadLongString(out string value, int bitOffset = 0)
        {
            value = _payload[2].ToString("X2") + _payload[3].ToString("X2");
            return true;
        }
        public bool TryReadByte(out byte value, int bitOffset = 0, int bitWidth = 0)
        {

            // With offset 0 and any width other than 1, the whole of byte 2 is returned.
            if ((bitOffset == 0) && (bitWidth != 1))
            {
                value = _payload[2];

                return true;
            }

            // Otherwise one bit is taken: the mask 2^bitOffset isolates that bit and the shift
            // moves it to bit 0. For example, offset 3 on 0x08 gives 1. Offsets above 7 make
            // Convert.ToByte throw OverflowException.
            byte mask = Convert.ToByte(Math.Pow(2, bitOffset));
            value = (byte)(_payload[2] & mask);

            value = (byte)(value >> bitOffset);

            return true;
        }

        public bool TryReadScaledPercentage(out byte value, int bitOffset = 0, int bitWidth = 0)
        {
            if (!this.TryReadByte(out value, bitOffset, bitWidth))
            {
                return false;
            }

            // Rescales 0..255 to 0..100 using decimal arithmetic; for example, 128 gives 50.196,
            // which rounds to 50, and 255 gives 100.
            decimal percentage = ((decimal)value * 100) / (decimal)0xFF;

            value = (byte)Math.Round(percentage);

            return true;
        }

        public bool TryReadUInt(out uint intValue, int bitOffset = 0)
        {
            intValue = (uint)0;
            return false;
        }

        /// <summary>
        /// BitSwapping has to run before the preamble is added, because it is what sets Preamble.
        /// </summary>
        public override byte[] GeneratePayload()
        {
            var payload = new List<byte>();

            var value = BitSwapping();

            payload.Add((byte)Preamble);
            payload.Add(value);

            // The parameter layout needs both values. For example, IrCode 10 with no parameters on
            // a new instance gives 0x65, 0x8A, 0x01, 0xF0.
            if (this.ParameterValue1.HasValue && this.ParameterValue2.HasValue)
            {
                // For the read code 241 the preamble becomes SendHigh, since 241 exceeds 127, and
                // the code byte is 0xF1.
                if (IrCode == (byte)241) //. Include all the reading command
                {
                    this.ReadingPayloadValue(payload);
                }
                else
                {
                    this.WritingPayloadValue(payload);
                }
            }
            else
            {
                payload.AddRange(_defaultValue);
                payload.Add(Channel);
            }

            return payload.ToArray();
        }

        public bool TryReadEnumValue(out byte enumValue, int lenght, int bitIndex)
        {
            enumValue = (byte)0;
            return true;
        }

        /// <summary>
        /// Formats bytes 2 and 3 as decimal major.minor, so 1 and 4 give "1.4". Before that, every
        /// raw byte is written to the console.
        /// </summary>
        public bool TryReadFirmwareVersion(out string value)
        {
            System.Console.WriteLine(string.Join("-", _payload));

            value = string.Format("{0}.{1}", _payload[2], _payload[3]);
            return true;
        }

        public bool TryReadEEpromValue(out byte strValue, int bitOffset)
        {
            strValue = 0;
            return true;
        }
        public bool TryReadFloat32(out float floatValue, int bitOffset = 0)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Bytes 2, 3 and 4 become the hours, minutes and seconds.
        /// </summary>
        public void TryReadTimeSpan(out TimeSpan bytevalue)
        {
            bytevalue = new TimeSpan(_payload[2], _payload[3], _payload[4]);
        }

        /// <summary>
        /// Formats bytes 4 and 5 the same way as TryReadString.
        /// </summary>
        public void TryReadID(out string strValue, int bitOffset = 0)
        {
            strValue = _payload[4].ToString("X2") + _payload[5].ToString("X2");
        }

        /// <summary>
        /// ORs the data bit into the IR code and, as a side effect, sets Preamble: codes up to 127
        /// give SendLow and higher codes give SendHigh.
        /// </summary>
        private byte BitSwapping()
        {
            var shiftedIrCode = IrCode;

            var value = (byte)(shiftedIrCode | (byte)_dataY);
            Preamble = IrCode <= _irwritemask ? PreambleValue.SendLow : PreambleValue.SendHigh;
            return value;
        }

        private void ReadingPayloadValue(List<byte> payload)
        {
            payload.Add((byte)ParameterValue1);
            payload.Add((byte)ParameterValue2);
        }

        /// <summary>
        /// Only the low three bits of ParameterValue2 are kept and ORed into the channel; with
        /// channel 240 and ParameterValue2 5, the last byte is 0xF5.
        /// </summary>
        private void WritingPayloadValue(List<byte> payload)
        {
            payload.Add((byte)ParameterValue1);

            var motionDetectionEnabled = (byte)(7 & ParameterValue2);

            payload.Add((byte)((byte)Channel | motionDetectionEnabled));
        }

        public void TryReadIPAddress(out string strValue)
        {
            throw new NotImplementedException();
        }
    }
}
