/*
 * Maps values of an equipment Parameter between its physical scale and a 0–100 percentage scale,
 * using the minimum, maximum and factor captured once in the constructor.
 */
using ValviVio.Mobile.Services.Models;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using System;

namespace ValviVio.Mobile.Core.Helpers
{
    public class ArkCorrection
    {
        private Parameter _parameter;
        private decimal _factor;
        private decimal _min;
        private decimal _range;
        private decimal _max;


        public ArkCorrection(Parameter parameter)
        {
            // With a null parameter every field stays zero and both conversions return 0.
            if (parameter == null)
                return;

            _parameter = parameter;
            _factor = parameter.GetFactorOrDefaultValue();
            _max = GetMaxOr100(parameter);
            _min = GetMinOr0(parameter);
            _range = _max - _min;
        }

        /// <summary>
        /// Converts a physical value to a percentage of the parameter's range
        /// </summary>
        public decimal ArkCorrectionGetPercentageRepresentation(decimal value)
        {
            if (_parameter == null) return 0;
            // Example: min 10 and max 50 give range 40, so value 30 becomes (20 / 40) * 100 = 50.
            // If min equals max, the division throws DivideByZeroException.
            return (((value - _min) / _range) * 100);
        }

        /// <summary>
        /// Converts a value expressed in percentage to a physical value, rounded to the parameter's factor.
        /// </summary>
        public decimal ArkCorrectValue(decimal value)
        {
            if (_parameter == null) return 0;

            var valeurTampon =   _min + ( value / 100) * _range ;

            // Otherwise the result is rounded to the nearest multiple of the factor: with factor
            // 0.5, 30.3 / 0.5 = 60.6, which rounds to 61 and returns 30.5.
            if (_factor == 1)
                return valeurTampon;
            else
                return  Math.Round(valeurTampon/_factor, 0) * _factor;

        }

        private decimal GetMinOr0(Parameter parameter)
        {
            return parameter.GetMinOrDefault(0).Value;
        }

        private decimal GetMaxOr100(Parameter parameter)
        {
            return parameter.GetMaxOrDefault(100).Value;
        }
    }
}
