/*
 * Extension methods that turn a configuration Parameter's text Value into bytes. GetNfcBytes picks
 * a width from DataType and parses into it; GetEepromValue takes the byte list in Dataset whose
 * first byte matches Value; GetByteValue reads "0x"-style hex plus an optional DefaultValue byte.
 * Multi-byte numbers use BitConverter, so they follow the platform's byte order.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Services.Helpers
{
    public static class ParameterHelper
    {
        public static byte[] GetNfcBytes(this Parameter parameter)
        {
            switch (parameter.DataType)
            {
                case DataType.DT_2_bit_enumeration:
                case DataType.DT_4_bit_enumeration:
                case DataType.DT_8_bit_enumeration:
                case DataType.DT_2_bit_dictionary:
                case DataType.DT_4_bit_dictionary:
                case DataType.DT_8_bit_dictionary:
                case DataType.DT_8_bit_bitmap:
                case DataType.DT_16_bit_bitmap:
                case DataType.DT_24_bit_bitmap:
                case DataType.DT_32_bit_bitmap:
                case DataType.DT_8_bit_unsigned_integer:
                case DataType.DT_8_bit_percentage:
                    byte tempByte;
                    // Every type in this group gives one byte; text outside 0 to 255, like "300",
                    // gives a single zero byte.
                    if (byte.TryParse(parameter.Value, out tempByte))
                    {
                        return new byte[] { (byte)tempByte };
                    }
                    else
                    {
                        return new byte[1];
                    }
                case DataType.DT_16_bit_unsigned_integer:
                case DataType.DT_16_bit_process_time_mst:
                    ushort tempUint;
                    // "300" becomes 0x2C 0x01 on a little-endian device; unparsable text gives two
                    // zeros.
                    if (ushort.TryParse(parameter.Value, out tempUint))
                    {
                        return BitConverter.GetBytes(tempUint);
                    }
                    else
                    {
                        return new byte[2];
                    }
                case DataType.DT_24_bit_unsigned_integer:
                case DataType.DT_32_bit_unsigned_integer:
                case DataType.DT_64_bit_unsigned_integer:
                case DataType.DT_32_bit_process_time_hms:
                case DataType.DT_32_bit_process_time_dhm:
                case DataType.DT_32_ip_V4_address:
                    uint tempInt;
                    // All these types are packed as a four-byte uint, so dotted IPv4 text or a
                    // value above 4294967295 gives four zeros.
                    if (uint.TryParse(parameter.Value, out tempInt))
                    {
                        return BitConverter.GetBytes(tempInt);
                    }
                    else
                    {
                        return new byte[4];
                    }
                case DataType.DT_128_ip_V6_address:
                    return StringTobyte(parameter);
                case DataType.DT_32_bit_float:
                    float tempFloat;
                    // AllowDecimalPoint alone rejects signs, exponents and spaces, so "-1.5" gives
                    // four zeros; en-GB makes '.' the decimal mark.
                    if (float.TryParse(parameter.Value, NumberStyles.AllowDecimalPoint, CultureInfo.CreateSpecificCulture("en-GB"), out tempFloat))
                    {
                        return BitConverter.GetBytes(tempFloat);
                    }
                    else
                    {
                        return new byte[4];
                    }
                case DataType.DT_code_sim:
                case DataType.DT_x_bit_string:
                    // The buffer length is BitLength (in bits) divided by 8, so "64" gives 8
                    // bytes.
                    byte[] temp = new byte[int.Parse(parameter.BitLength) / 8];
                    byte[] parameterValue = AsciiConverterHelper.StringToASCII8(parameter.Value);
                    // Shorter values are zero-padded: "AB" in 8 bytes gives 0x41 0x42 and six
                    // zeros. A value that encodes longer than the buffer makes Array.Copy throw.
                    Array.Copy(parameterValue, temp, parameterValue.Length);
                    return temp;
                default:
                    return new byte[] { };
            }
        }

        public static byte[] GetEepromValue(this Parameter parameter)
        {
            List<byte> bytesToReturn = new List<byte>();

            if (parameter.Dataset != null)
            {
                // Dataset holds comma-separated entries. In each entry with '=', the text after
                // the first '=' is split on ';' into hex bytes, with spaces removed.
                parameter.Dataset.Split(',').ForEach(d =>
                {
                    if (d.Contains("="))
                    {
                        var parts = d.Split('=')[1].Split(';');
                        // The first byte becomes decimal text to compare with Value: entry
                        // "x=0A;1F" gives "10", so a Value of "10" appends 0x0A and 0x1F.
                        var firstByte = System.Convert.ToByte(parts[0].Replace(" ", string.Empty), 16).ToString();
                        if (parameter.Value.Equals(firstByte))
                        {
                            // Each matching entry appends its bytes, so duplicate first bytes
                            // concatenate their lists; no match gives an empty array.
                            parts.ForEach(x => { bytesToReturn.Add(System.Convert.ToByte(x.Replace(" ", string.Empty), 16)); });
                        }
                    }
                });
            }

            return bytesToReturn.ToArray();
        }

        public static byte[] GetByteValue(this Parameter parameter)
        {
            // Any failure while reading Value, such as a missing 'x' or bad hex, returns an empty
            // array.
            try
            {
                var bytesToReturn = GetBytes(parameter.Value);
                // Value "0x1A2B" with DefaultValue "05" gives 1A 2B 05. An unparsable DefaultValue
                // is only logged, and Value's bytes are still returned.
                if (parameter.DefaultValue != null)
                {
                    try
                    {
                        bytesToReturn.Add(System.Convert.ToByte(parameter.DefaultValue, 16));
                    }
                    catch
                    {
                        Console.WriteLine("Can't convert default value for command");
                    }
                }

                return bytesToReturn.ToArray();
            }
            catch
            {
                return new byte[] { };
            }
        }

        private static List<byte> GetBytes(string value)
        {
            string val = value.Split('x')[1];
            var bytesToReturn = new List<byte>();
            // A single digit is padded: "0x5" gives 0x05.
            if (val.Length == 1)
            {
                val = "0" + val;
            }

            // Reads two digits per byte, left to right; with an odd count above one, the last
            // digit is not read.
            for (int i = 0; i < val.Length / 2; i++)
            {
                var stringBuilder = new StringBuilder();

                stringBuilder.Append(val.Skip(i * 2).Take(2).ToArray());

                bytesToReturn.Add(Convert.ToByte(stringBuilder.ToString(), 16));
            }
            return bytesToReturn;
        }

        private static byte[] StringTobyte(Parameter parameter)
        {
            var split = Regex.Matches(parameter.Value, "..").Cast<Match>().Select(m => m.Value).ToArray();
            // Regex ".." yields non-overlapping pairs. Only exactly 16 pairs are converted; any
            // other count returns 16 zero bytes.
            if (split.Length == 16)
            {
                var addressBytes = new byte[16];

                for (var i = 0; i < split.Length; i++)
                {
                    addressBytes[i] = Convert.ToByte(split[i], 16);
                }

                return addressBytes;
            }
            return new byte[16];
        }
    }
}
