using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper
{
    /// <summary>
    /// Parameter.Value holds the device's raw value; the screens show and edit the UI value, the
    /// raw value times Factor (raw 250 with factor "0.1" is 25.0). Min and Max are raw too.
    /// </summary>
    public static class ParameterHelper
    {
        public enum IsCorrectResponse
        {
            Correct,
            NotCorrectInt,
            NotCorrectFactor
        }

        private const int BatteryTypeMask = 0x0F;
        private const int BatteryLevelMask = 0xE0;

        /// <summary>
        /// The text a screen shows for the value: "True"/"False" for switches, the dataset label
        /// for lists, dotted or colon forms for IP addresses, the UI value for numbers.
        /// </summary>
        public static string GetUIValue(Parameter parameter)
        {
            string value = parameter.Value ?? string.Empty;
            switch (parameter.DataType)
            {
                case DataType.DT_1_bit_switch:
                case DataType.DT_1_bit_boolean:
                case DataType.DT_1_bit_enable:
                case DataType.DT_1_bit_ramp:
                case DataType.DT_1_bit_alarm:
                case DataType.DT_1_bit_binaryValue:
                case DataType.DT_1_bit_step:
                case DataType.DT_1_bit_upDown:
                case DataType.DT_1_bit_openClose:
                case DataType.DT_1_bit_start:
                case DataType.DT_1_bit_state:
                case DataType.DT_1_bit_reset:
                case DataType.DT_1_bit_occupancy:
                case DataType.DT_switch:
                    return int.TryParse(value, out int state) ? (state != 0).ToString() : value;
                case DataType.DT_2_bit_enumeration:
                case DataType.DT_4_bit_enumeration:
                case DataType.DT_8_bit_enumeration:
                case DataType.DT_2_bit_dictionary:
                case DataType.DT_4_bit_dictionary:
                case DataType.DT_8_bit_dictionary:
                case DataType.DT_dictionary:
                case DataType.DT_dictionary_plus:
                    var entry = GetDataset(parameter).Find(d => d.Value.ToString() == value);
                    return entry.Key ?? value;
                case DataType.DT_8_bit_bitmap:
                case DataType.DT_16_bit_bitmap:
                case DataType.DT_24_bit_bitmap:
                case DataType.DT_32_bit_bitmap:
                case DataType.DT_sensor_status:
                    return value;
                case DataType.DT_32_ip_V4_address:
                    return uint.TryParse(value, out uint ip) ? $"{ip >> 24}.{(ip >> 16) & 0xFF}.{(ip >> 8) & 0xFF}.{ip & 0xFF}" : value;
                case DataType.DT_128_ip_V6_address:
                    return value.Length == 32 ? string.Join(":", Enumerable.Range(0, 8).Select(i => value.Substring(i * 4, 4))) : value;
            }
            return ToUIValue(parameter, parameter.Value);
        }

        public static string GetUIMin(Parameter parameter) => ToUIValue(parameter, parameter.Min);

        public static string GetUIMax(Parameter parameter) => ToUIValue(parameter, parameter.Max);

        /// <summary>
        /// Checks a UI value typed by the user against the UI range (no range when min and max are
        /// both 0) and the factor; valueToSend is then the raw value to store.
        /// </summary>
        public static IsCorrectResponse IsCorrect(Parameter parameter, string value, decimal min, decimal max, out string valueToSend)
        {
            valueToSend = value;
            if (!TryParseDecimal(value, out decimal uiValue) || ((min != 0 || max != 0) && (uiValue < min || uiValue > max)))
                return IsCorrectResponse.NotCorrectInt;
            decimal raw = uiValue / parameter.GetFactorOrDefaultValue();
            if (raw != decimal.Truncate(raw))
                return IsCorrectResponse.NotCorrectFactor;
            valueToSend = decimal.Truncate(raw).ToString(CultureInfo.InvariantCulture);
            return IsCorrectResponse.Correct;
        }

        /// <summary>
        /// The text as a number, in the user's or the invariant notation; 0 when it is none.
        /// </summary>
        public static decimal TryParseDecimalFromString(string value) => TryParseDecimal(value, out decimal result) ? result : 0;

        /// <summary>
        /// Dataset holds comma-separated "label=value" entries. The value is decimal, or hex after
        /// "0x"; a DT_dictionary_plus entry holds hex bytes "HH;HH;..." and counts by its first.
        /// </summary>
        public static List<KeyValuePair<string, int>> GetDataset(Parameter parameter)
        {
            return (parameter.Dataset ?? string.Empty).Split(',').Where(d => d.Contains("=")).Select(d =>
            {
                string label = d.Split('=')[0].Trim();
                string value = d.Split('=')[1].Split(';')[0].Trim();
                bool isHex = value.StartsWith("0x") || parameter.DataType == DataType.DT_dictionary_plus;
                return new KeyValuePair<string, int>(label, Convert.ToInt32(isHex ? value.Replace("0x", string.Empty) : value, isHex ? 16 : 10));
            }).ToList();
        }

        /// <summary>
        /// A bitmap's dataset gives each flag's label and mask.
        /// </summary>
        public static Dictionary<string, int> GetBitmapDictionary(Parameter parameter) => GetDataset(parameter).ToDictionary(d => d.Key, d => d.Value);

        /// <summary>
        /// A battery information value carries the battery type in its low 4 bits.
        /// </summary>
        public static BatteryType GetBatteryType(string value)
        {
            var type = int.TryParse(value, out int infos) ? (BatteryType)(infos & BatteryTypeMask) : BatteryType.Undefined;
            return Enum.IsDefined(typeof(BatteryType), type) ? type : BatteryType.Undefined;
        }

        /// <summary>
        /// ... and the battery level in bits 5 to 7.
        /// </summary>
        public static BatteryLevel GetBatteryLevel(string value) => (BatteryLevel)((int.TryParse(value, out int infos) ? infos : 0) & BatteryLevelMask);

        public static decimal GetFactorOrDefaultValue(this Parameter parameter) =>
            decimal.TryParse(parameter.Factor, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal factor) && factor != 0 ? factor : 1;

        /// <summary>
        /// Min in UI units, or defaultValue when Min is not a number.
        /// </summary>
        public static decimal? GetMinOrDefault(this Parameter parameter, int defaultValue) =>
            TryParseDecimal(GetUIMin(parameter), out decimal min) ? min : defaultValue;

        public static decimal? GetMaxOrDefault(this Parameter parameter, int defaultValue) =>
            TryParseDecimal(GetUIMax(parameter), out decimal max) ? max : defaultValue;

        /// <summary>
        /// A raw number times the factor, in the user's notation; any other text is returned as is.
        /// </summary>
        private static string ToUIValue(Parameter parameter, string raw)
        {
            if (string.IsNullOrEmpty(parameter.Factor) || !decimal.TryParse(raw, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value))
                return raw ?? string.Empty;
            return (value * parameter.GetFactorOrDefaultValue()).ToString(CultureInfo.CurrentCulture);
        }

        private static bool TryParseDecimal(string value, out decimal result) =>
            decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out result)
            || decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);

        /// <summary>
        /// Nitoo read command of a parameter: ReadCode in hex ("0x7901"), Index in decimal when set.
        /// </summary>
        public static NitooMessageParameter MakeReadCommand(this Parameter parameter)
        {
            return MakeCommand(parameter.ReadCode, parameter.Index);
        }

        /// <summary>
        /// Nitoo write command of a parameter: WriteCode in hex ("0xb903"), Index in decimal when set.
        /// </summary>
        public static NitooMessageParameter MakeWriteCommand(this Parameter parameter)
        {
            return MakeCommand(parameter.WriteCode, parameter.Index);
        }

        private static NitooMessageParameter MakeCommand(string code, string index)
        {
            var command = new NitooMessageParameter
            {
                FunctionAndCommandCode = Convert.ToUInt16(code, 16)
            };
            if (!string.IsNullOrEmpty(index))
            {
                command.Index = Int16.Parse(index);
            }
            return command;
        }
    }
}
