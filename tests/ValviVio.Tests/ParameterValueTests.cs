using System.Globalization;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using Xunit;
using static ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper.ParameterHelper;

namespace ValviVio.Tests
{
    /// <summary>
    /// The rules the parameter editors rest on: raw device values against the values shown and typed.
    /// </summary>
    public class ParameterValueTests
    {
        public ParameterValueTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        [Fact]
        public void TypedValueCheckedAgainstFactor()
        {
            var parameter = new Parameter { DataType = DataType.DT_16_bit_unsigned_integer, Value = "250", Factor = "0.1", Min = "0", Max = "500" };

            Assert.Equal("25.0", GetUIValue(parameter));
            Assert.Equal("50.0", GetUIMax(parameter));
            Assert.Equal(IsCorrectResponse.Correct, IsCorrect(parameter, "12.5", 0, 50, out var raw));
            Assert.Equal("125", raw);
            Assert.Equal(IsCorrectResponse.NotCorrectFactor, IsCorrect(parameter, "12.55", 0, 50, out _));
        }

        [Fact]
        public void RawValuesShownByTheirType()
        {
            Assert.Equal("True", GetUIValue(new Parameter { DataType = DataType.DT_1_bit_switch, Value = "1" }));
            Assert.Equal("LONG", GetUIValue(new Parameter { DataType = DataType.DT_dictionary_plus, Value = "16", Dataset = "SHORT=0A;01,LONG=10;02" }));
            Assert.Equal(BatteryType.Rechargeable, GetBatteryType("162"));
            Assert.Equal(BatteryLevel.Full, GetBatteryLevel("162"));
        }
    }
}
