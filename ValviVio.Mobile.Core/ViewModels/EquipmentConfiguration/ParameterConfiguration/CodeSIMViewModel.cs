/*
 * Provides a digit entry pad for a code that must be four to eight characters long. Build fills
 * Value with the parameter's display value. Digits come from the on-screen NumberCmd or, when the
 * keyboard service reports support, from hardware key events subscribed between OnPageAppearing
 * and OnPageDisappearing. The first digit replaces the pre-filled value, and Correct drops the
 * last character. Submit either writes Value into the parameter and closes the modal, or shows a
 * translated length error.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Services.Keyboard;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using Color = System.Drawing.Color;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class CodeSIMViewModel : DataTypeViewModel
    {
        /// <summary>
        /// Stays true until the first digit is added, so the first key press starts a new code
        /// instead of appending to the value loaded by Build. Correct does not clear it: after one
        /// character of the loaded value is deleted, the next digit still wipes the whole value.
        /// </summary>
        private bool _canReset = true;
        private readonly IResourceService _resourcesService;
        private readonly IIhmService _ihmService;
        private IKeyboardEvents _keyboardEvents;
        private string _value;
        private bool _isSigned;
        private bool _isFloat;
        public CodeSIMViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService, IIhmService ihmService, IKeyboardEvents keyboardEvents, IResourceService resourcesService) : base(navigationService, equipmentConfigurationService)
        {
            _resourcesService = resourcesService;
            _ihmService = ihmService;
            NumberCmd = new Command<string>((key) =>
            {
                AddKey(key);
            });
            CorrectCmd = new Command(Correct);
            SubmitCmd = new Command(Submit);
            _keyboardEvents = keyboardEvents;
        }
        public Command NumberCmd { get; set; }
        public Command CorrectCmd { get; set; }
        public Command SubmitCmd { get; set; }
        public string Value
        {
            get { return _value; }
            internal set
            {
                SetProperty(ref _value, value);
            }
        }

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            Value = ParameterHelper.GetUIValue(parameter);
        }

        public void OnPageAppearing()
        {
            // Subscribing here and unsubscribing in OnPageDisappearing keeps one handler per
            // visible page. Calling this twice without the other in between would handle each key
            // twice.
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
        private void Correct(object obj)
        {
            // An empty value is left as is, so repeated corrections stop at zero length.
            if (Value.Length > 0)
            {
                Value = Value.Substring(0, Value.Length - 1);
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

        private void Submit(object obj)
        {
            // Lengths 4 through 8 are accepted. "1234" is stored, while "123" and "123456789" show
            // the error toast and keep the modal open.
            if (Value.Length > 3 && Value.Length < 9)
            {
                Parameter.Value = Value;
                CloseView(null);
            }
            else
            {
                _ihmService.ShowToastTop(_resourcesService.GetTranslationFromKey("ErrorSIMLength"), Color.Red, Color.White);
            }
        }

        private void KeyPressed(object sender, KeyboardEventArgs e)
        {
            // Key numbers are ASCII codes: 13 is Enter, 48 to 57 are the digits 0 to 9, and 8 is
            // Backspace. Any other key is ignored.
            switch (e.KeyNum)
            {
                case 13:
                    Submit(null);
                    break;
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
                    // Subtracting the code of '0' gives the digit, so key 52 becomes 52 - 48 = 4
                    // and appends "4".
                    AddKey((e.KeyNum - 48).ToString());
                    break;
                case 8:
                    Correct(null);
                    break;
            }
        }
    }
}
