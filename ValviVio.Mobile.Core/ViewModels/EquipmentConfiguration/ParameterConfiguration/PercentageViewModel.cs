/*
 * Edits a decimal parameter, shown with its unit and with as many decimals as its Factor has.
 * Build sets up the ArkCorrection helper and the display format, loads the current value, resolves
 * Min and Max, and announces ArkValue. The view can edit either Value directly or ArkValue, which
 * maps through ArkCorrection in both directions. Submit asks ParameterHelper.IsCorrect to check
 * Value against the bounds and the factor, then writes the returned text and closes, or shows the
 * matching error.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using Color = System.Drawing.Color;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class PercentageViewModel : DataTypeViewModel
    {
        private readonly IIhmService _ihmService;
        private decimal _value;
        private string _decimalRepresentation;
        private ArkCorrection _arkCorrection;
        private Command _submitCmd;

        public PercentageViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService, IIhmService ihmService) : base(navigationService, equipmentConfigurationService)
        {
            _ihmService = ihmService;
            // Creating a helper without a parameter means ArkValue can be set before Build; Build
            // replaces this helper with one bound to the parameter.
            _arkCorrection = new ArkCorrection(null);
        }

        public decimal Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value);
                // PercentValue is derived from the same field, so it is announced with every
                // change. ArkValue is not announced here.
                OnPropertyChanged("PercentValue");
            }
        }
        public decimal ArkValue
        {
            get => ArkCorrectionGetValue();
            set => Value = ArkCorrectValue(value);
        }
        public string PercentValue
        {
            get => $"{_value.ToString(_decimalRepresentation)} {Parameter?.Unit}";
        }
        public Command SubmitCmd => _submitCmd ?? (_submitCmd = new Command(Submit));

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            _arkCorrection = new ArkCorrection(parameter);

            // Digits in Factor become zeros to form a format pattern. Factor "0.01" gives "0.00",
            // so 12.344 shows as "12.34" followed by the unit. A missing Factor gives "0", which
            // shows a whole number.
            _decimalRepresentation = string.IsNullOrEmpty(Parameter.Factor) ? "0" : Regex.Replace(Parameter.Factor, "[0-9]", "0");
            var UiValue = ParameterHelper.GetUIValue(parameter);
            // Value is set only after the format pattern and helper are ready, because the
            // setter's PercentValue notification formats with _decimalRepresentation.
            Value = ParameterHelper.TryParseDecimalFromString(UiValue);
            SetMinMax();
            OnPropertyChanged("ArkValue");
        }

        private void Submit(object obj)
        {
            // Only the three responses listed here have an effect; any other response does
            // nothing.
            switch (ParameterHelper.IsCorrect(Parameter, Value.ToString(), Min, Max, out string paramToSend))
            {
                case ParameterHelper.IsCorrectResponse.Correct:
                    Parameter.Value = paramToSend;
                    CloseView(null);
                    break;
                case ParameterHelper.IsCorrectResponse.NotCorrectInt:
                    _ihmService.ShowToastTop(ErrorMessage, Color.Red, Color.White);
                    break;
                case ParameterHelper.IsCorrectResponse.NotCorrectFactor:
                    _ihmService.ShowToastTop(FactorErrorMessage, Color.Red, Color.White);
                    break;
            }
        }
        private decimal ArkCorrectValue(decimal value)
        {
            return _arkCorrection.ArkCorrectValue(value);
        }

        private decimal ArkCorrectionGetValue()
        {
            // Before Build there is no parameter, so the view reads 0.
            if (Parameter == null)
                return decimal.Zero;

            return _arkCorrection.ArkCorrectionGetPercentageRepresentation(Value);
        }
    }
}
