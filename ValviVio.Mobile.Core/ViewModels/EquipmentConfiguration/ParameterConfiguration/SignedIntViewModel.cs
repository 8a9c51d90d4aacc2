/*
 * Edits a numeric parameter through an on-screen keypad or, when supported, a hardware keyboard,
 * holding the typed text in Value. Build uses the parameter's data type and factor to decide
 * whether a minus sign and a decimal separator are allowed, then shows the current value. Keypad
 * commands and key events both go through AddKey, Signed, Correct and Submit, so they share one
 * edit state. Submit checks the text against Min and Max and writes it back only when it passes.
 */
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using System;
using System.Drawing;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    /// <summary>
    /// Manage signed integer
    /// </summary>
    public class SignedIntViewModel : DataTypeViewModel
    {
        #region Fields

        private readonly Services.IIhmService _ihmService;
        private Services.IKeyboardEvents _keyboardEvents;
        private string _value;
        private bool _isSigned;
        private bool _isFloat;
        /// <summary>
        /// True until the first key arrives, so that key replaces the value shown by Build instead
        /// of being appended to it; nothing in this class sets it back to true.
        /// </summary>
        private bool _canReset = true;

        #endregion /Fields

        /// <summary>
        /// Initialize a new instance of <see cref="SignedIntViewModel" />
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="equipmentConfigurationService"></param>
        /// <param name="ihmService"></param>
        public SignedIntViewModel(
            NS.Common.Xamarin.Forms.Services.Navigation.INavigationService navigationService,
            IEquipmentConfigurationService equipmentConfigurationService,
            Services.IIhmService ihmService,
            Services.IKeyboardEvents keyboardEvents)
            : base(navigationService, equipmentConfigurationService)
        {
            _ihmService = ihmService;
            // The command parameter is the key's text, appended as is.
            NumberCmd = new Command<string>((key) => AddKey(key));
            CorrectCmd = new Command(Correct);
            SignedCmd = new Command(Signed);
            SubmitCmd = new Command(Submit);
            _keyboardEvents = keyboardEvents;
        }

        #region Commands

        public Command NumberCmd { get; set; }

        public Command SignedCmd { get; set; }

        public Command CorrectCmd { get; set; }

        public Command SubmitCmd { get; set; }

        #endregion /Commands

        #region Properties

        public string Value
        {
            get => _value;
            // SetProperty raises change notification, so the bound display follows every edit.
            internal set
            {
                SetProperty(ref _value, value);
            }
        }

        public bool IsSigned
        {
            get => _isSigned;
            internal set
            {
                SetProperty(ref _isSigned, value);
            }
        }

        public bool IsFloat
        {
            get => _isFloat;
            internal set
            {
                SetProperty(ref _isFloat, value);
            }
        }

        #endregion Properties

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            SetMinMax();

            // A factor containing "." lets even an integer type accept a decimal separator; the
            // float cases below turn it on regardless of the factor.
            IsFloat = !string.IsNullOrEmpty(parameter.Factor) && parameter.Factor.Contains(".");

            switch (parameter.DataType)
            {
                case DataType.DT_16_bit_float:
                case DataType.DT_32_bit_float:
                case DataType.DT_64_bit_float:
                    {
                        IsSigned = true;
                        IsFloat = true;
                    }
                    break;

                // Signed integer types only allow the minus sign; IsFloat keeps whatever the
                // factor decided.
                case DataType.DT_signed_integer:
                case DataType.DT_8_bit_signed_integer:
                case DataType.DT_16_bit_signed_integer:
                case DataType.DT_24_bit_signed_integer:
                case DataType.DT_32_bit_signed_integer:
                case DataType.DT_16_bit_float_integer:
                    {
                        IsSigned = true;
                    }
                    break;

                // Every other data type is treated as unsigned, so KeyPressed ignores the minus
                // key.
                default:
                    {
                        IsSigned = false;
                    }
                    break;
            }

            Value = ParameterHelper.GetUIValue(parameter);
        }

        /// <summary>
        /// Subscribes only when a hardware keyboard is supported. It must be paired with
        /// OnPageDisappearing: appearing twice without disappearing attaches the handler twice, and
        /// each key press is then handled twice.
        /// </summary>
        public void OnPageAppearing()
        {
            if (_keyboardEvents.KeyboardSupport)
            {
                _keyboardEvents.KeyPressed += KeyPressed;
            }
        }

        public void OnPageDisappearing()
        {
            if (_keyboardEvents.KeyboardSupport)
            {
                _keyboardEvents.KeyPressed -= KeyPressed;
            }
        }

        /// <summary>
        /// Toggles the sign. A value containing "-" loses its first character, so "-12" becomes
        /// "12"; otherwise a minus is prefixed, so "12" becomes "-12".
        /// </summary>
        private void Signed(object obj)
        {
            if (Value.Contains("-") && !string.IsNullOrEmpty(Value))
            {
                var t = Value;
                Value = Value.Substring(1, t.Length - 1);
            }
            else
            {
                Value = "-" + Value;
            }
        }

        /// <summary>
        /// Removes the last character, like backspace: "123" becomes "12". An empty value is left
        /// unchanged.
        /// </summary>
        private void Correct(object obj)
        {
            var t = Value;
            if (Value.Length > 0)
            {
                Value = Value.Substring(0, t.Length - 1);
            }
        }

        private void AddKey(string key)
        {
            if (_canReset)
            {
                Value = string.Empty;
                _canReset = false;
            }

            Value += key;
        }

        /// <summary>
        /// IsCorrect checks the typed text against the parameter and Min/Max, and returns the value
        /// to store through r. On Correct the parameter is updated and the view closes. The two
        /// failure results show a red toast and keep the view open; any other result does nothing.
        /// </summary>
        private void Submit(object obj)
        {
            var r = Value.ToString();
            switch (ParameterHelper.IsCorrect(Parameter, Value.ToString(), Min, Max, out r))
            {
                case ParameterHelper.IsCorrectResponse.Correct:
                    Parameter.Value = r;
                    CloseView();
                    break;

                case ParameterHelper.IsCorrectResponse.NotCorrectInt:
                    _ihmService.ShowToastTop(ErrorMessage, System.Drawing.Color.Red, System.Drawing.Color.White);
                    break;

                case ParameterHelper.IsCorrectResponse.NotCorrectFactor:
                    _ihmService.ShowToastTop(FactorErrorMessage, System.Drawing.Color.Red, System.Drawing.Color.White);
                    break;
            }
        }

        private void KeyPressed(object sender, Services.Keyboard.KeyboardEventArgs e)
        {
            switch (e.KeyNum)
            {
                case 48:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                case 56:
                case 57:
                    {
                        // Codes 48 through 57 become the digits 0 to 9 by subtracting 48, so 53
                        // appends "5".
                        AddKey((e.KeyNum - 48).ToString());
                    }
                    break;

                // Both codes append "," and only when the value may be decimal; otherwise the key
                // is ignored.
                case 44:
                case 46:
                    if(_isFloat)
                    {
                        AddKey(",");
                        break;
                    }
                    break;

                case 45:
                    if(_isSigned)
                    {
                        Signed(null);
                        break;
                    }
                    break;

                // Code 8 removes the last character and code 13 submits, matching CorrectCmd and
                // SubmitCmd.
                case 8:
                    Correct(null);
                    break;

                case 13:
                    Submit(null);
                    break;
            }
        }
    }
}
