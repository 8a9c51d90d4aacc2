/*
 * Presents one equipment configuration parameter as a list row. It turns the raw Parameter.Value
 * into display text according to the data type, flags IsChanged, and routes a tap to a modal
 * editor suited to that type. The constructor picks the display form once. Notify refreshes the
 * display when the parameter changes, and the Value setter re-translates enumeration and bitmap
 * values on each change. Edits go back through the editor modal, which receives the parameter via
 * Build, or, for switches, through SwitchValue, which writes Parameter.Value and asks the current
 * page to refresh. ActionCmd either opens a web view modal or sends a BLE command, depending on
 * the parameter's type.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services;
using Device = Xamarin.Forms.Device;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using ValviVio.Mobile.Core.MultilingualResources;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public class ParameterViewModel : ConfigurationItemViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;
        /// <summary>
        /// BLE messaging is used only by MakeCustomAction, for CMDE parameters.
        /// </summary>
        private readonly IBleMessagingService _bleMessagingService;

        /// <summary>
        /// The constructor writes this field directly, so the initial parse does not pass through
        /// the SwitchValue setter, which would write back to Parameter.Value and refresh the page.
        /// </summary>
        private bool _switchValue;
        private FormattedString _value;
        private string _title2;
        private string _value2;
        /// <summary>
        /// These are the reference values AreValuesDifferent checks the display against;
        /// ComparedValue2 is consulted only for battery parameters.
        /// </summary>
        private string _comparedValue;
        private string _comparedValue2;
        private bool _isChanged;
        private bool _isVisible;
        private bool _isMacro;
        private bool _isSelected;

        public ParameterViewModel(Parameter parameter, INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService, IDialogService dialogService,
            IResourceService resourceService, IBleMessagingService bleMessagingService)
        {
            ParameterName = parameter.Name;
            ToggledCmd = null;
            _navigationService = navigationService;
            _equipmentConfigurationService = equipmentConfigurationService;
            _dialogService = dialogService;
            _resourceService = resourceService;
            _bleMessagingService = bleMessagingService;
            _isVisible = true;

            // Parameter must be assigned before Title and Value, because both read it and the
            // Value setter switches on Parameter.DataType.
            Parameter = parameter;

            // The title is the localized text with the unit in brackets when there is one: text
            // "Delay" with unit "s" gives "Delay (s)", while a null or empty unit adds nothing.
            Title = ConfigurationObjectHelper.GetInternalizationText(Parameter) + (string.IsNullOrEmpty(Parameter.Unit) ? string.Empty : " (" + Parameter.Unit + ")");
            // Only battery parameters get a second title, the translated "Level" heading shown
            // over Value2.
            Title2 = ComputeSecondTitle(parameter.DataType);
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
                    // Switch-like types show the UI value and, when its text parses as a boolean
                    // ("True" or "false", in any case), seed the switch state; any other text,
                    // such as "1", leaves the switch off.
                    Value = ParameterHelper.GetUIValue(Parameter);
                    if (bool.TryParse(Value.ToString(), out var val))
                    {
                        _switchValue = val;
                    }
                    break;
                case DataType.DT_battery_infos:
                    // Battery info carries both a type and a level in one raw value; the type
                    // becomes Value and the level becomes Value2.
                    ApplyBatteryTypeTraductions();
                    ApplyBatteryLevelTraductions();
                    break;
                case DataType.DT_8_bit_bitmap:
                case DataType.DT_16_bit_bitmap:
                case DataType.DT_24_bit_bitmap:
                case DataType.DT_32_bit_bitmap:
                    // Bitmaps are shown as coloured letters, one per flag, as built by
                    // ComputeBitmapValue.
                    Value = ComputeBitmapValue();
                    break;
                case DataType.Identification:
                    // Identification rows use the raw name as the title, with no translation or
                    // unit, and take their value from the configuration service.
                    Title = Parameter.Name;
                    Value = equipmentConfigurationService.GetIdentificationValue(Parameter);
                    break;
                case DataType.DT_sensor_status:
                    // Sensor status rows show a fixed link text, and the status itself opens in a
                    // modal from OnSelected.
                    Value = _resourceService.GetTranslationFromKey("SensorStatusLink");
                    break;
                default:
                    Value = ParameterHelper.GetUIValue(Parameter);
                    break;
            }
            // IsChanged is assigned after Value, so any bitmap spans built above were coloured
            // while IsChanged still held its default false; Notify sets IsChanged before Value.
            IsChanged = _equipmentConfigurationService.IsFromFactoryMode;
            HaveDescription = !string.IsNullOrEmpty(ConfigurationObjectHelper.GetInternalizationDescription(parameter));
            CheckPic = FormattedText.ImageWithText(16, '\ueA10', "icomoon", 20);
            HelpIcon = FormattedText.ImageWithText(15, '\ue929', "calberixV1");
            // The info command only shows something when HaveDescription, computed just above, is
            // true.
            InfoCmd = new Command(ShowInfo);
            IsSelected = false;
            // The action runs as an async lambda that the Command does not await.
            ActionCmd = new Command(async () => await MakeCustomAction());
            // Each invocation of CheckCmd flips IsSelected.
            CheckCmd = new Command(ParameterCheck);
        }

        public Parameter Parameter { get; set; }

        public FormattedString Value
        {
            get => _value;
            set
            {
                // Nothing more happens when the value is unchanged (SetProperty returns false) or
                // when its text is empty, so an empty value is stored but never translated.
                if (!SetProperty(ref _value, value) || string.IsNullOrEmpty(value.ToString()))
                    return;

                // After the change notification, the stored field is replaced with a derived form:
                // bitmaps are rebuilt from Parameter.Value, and enumeration or dictionary keys are
                // translated into AppResources.Language. These writes go to _value directly and do
                // not re-enter this setter.
                switch (Parameter.DataType)
                {
                    case DataType.DT_8_bit_bitmap:
                    case DataType.DT_16_bit_bitmap:
                    case DataType.DT_24_bit_bitmap:
                    case DataType.DT_32_bit_bitmap:
                        _value = ComputeBitmapValue();
                        break;
                    case DataType.DT_2_bit_enumeration:
                    case DataType.DT_4_bit_enumeration:
                    case DataType.DT_8_bit_enumeration:
                    case DataType.DT_2_bit_dictionary:
                    case DataType.DT_4_bit_dictionary:
                    case DataType.DT_8_bit_dictionary:
                    case DataType.DT_dictionary:
                    case DataType.DT_dictionary_plus:
                        _value = _equipmentConfigurationService.GetTradForKey(_value.ToString(), AppResources.Language);
                        break;
                }
            }
        }

        public string Title2
        {
            get => _title2;
            set => SetProperty(ref _title2, value);
        }

        public string Value2
        {
            get => _value2;
            set => SetProperty(ref _value2, value);
        }

        public bool SwitchValue
        {
            get => _switchValue;
            set
            {
                // The write-back below is skipped when Parameter.Value already holds the matching
                // "1" or "0", so the page is not refreshed when nothing changed.
                SetProperty(ref _switchValue, value);
                var newValue = _switchValue ? "1" : "0";
                if (newValue == Parameter.Value) return;
                // The current navigation view model must be an EquipmentConfigurationViewModel,
                // otherwise the cast throws InvalidCastException; it is asked to refresh with the
                // updated parameter.
                Parameter.Value = newValue;
                ((EquipmentConfigurationViewModel)_navigationService.GetCurrentViewModel()).RefreshWithParameter(Parameter);
            }
        }

        public string ComparedValue
        {
            get => _comparedValue;
            set => SetProperty(ref _comparedValue, value);
        }

        public string ComparedValue2
        {
            get => _comparedValue2;
            set => SetProperty(ref _comparedValue2, value);
        }

        public bool IsChanged
        {
            get => _isChanged;
            set => SetProperty(ref _isChanged, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// True when the displayed text differs from ComparedValue; battery rows also compare
        /// Value2 against ComparedValue2. The comparison is ordinal string equality, so a
        /// difference only in case or spacing still counts.
        /// </summary>
        public bool AreValuesDifferent
        {
            get
            {
                if (Parameter.DataType == DataType.DT_battery_infos)
                {
                    return ComparedValue != Value.ToString() || ComparedValue2 != Value2;
                }

                return ComparedValue != Value.ToString();
            }
        }
        public Command ToggledCmd { get; set; }

        public Command ActionCmd { get; set; }

        public Command CheckCmd { get; set; }

        public FormattedString CheckPic { get; set; }

        public bool IsMacro
        {
            get => _isMacro;
            set
            {
                // Macro rows never offer a description: HaveDescription is recomputed here and
                // forced to false whenever value is true, whatever the description holds.
                HaveDescription = !value && !string.IsNullOrEmpty(ConfigurationObjectHelper.GetInternalizationDescription(Parameter));

                SetProperty(ref _isMacro, value);
            }
        }

        public override Task OnNavigatedTo(object navigationData) =>
            Task.FromResult(true);

        /// <summary>
        /// IsChanged is set before Value, so a bitmap rebuild in the Value setter picks the right
        /// colour. The text comes from the argument, while the setter's type switch and bitmap
        /// rebuild read this.Parameter; if the new UI value equals the current one, the setter
        /// stops early.
        /// </summary>
        public void Notify(Parameter parameter, bool isChanged)
        {
            IsChanged = isChanged;
            Value = ParameterHelper.GetUIValue(parameter);
        }

        /// <summary>
        /// Opens the modal editor that fits the data type, then hands the parameter to the modal
        /// now on top through Build; that modal's view model must derive from DataTypeViewModel.
        /// Read-only parameters open nothing unless they are sensor statuses.
        /// </summary>
        public override async Task OnSelected()
        {
            if (Parameter.Settable)
            {
                switch (Parameter.DataType)
                {
                    case DataType.DT_2_bit_enumeration:
                    case DataType.DT_4_bit_enumeration:
                    case DataType.DT_8_bit_enumeration:
                    case DataType.DT_2_bit_dictionary:
                    case DataType.DT_4_bit_dictionary:
                    case DataType.DT_8_bit_dictionary:
                    case DataType.DT_dictionary:
                    case DataType.DT_dictionary_plus:
                        await _navigationService.NavigateToModalAsync<DictionaryViewModel>(false);
                        break;
                    case DataType.DT_16_bit_process_time_mst:
                    case DataType.DT_32_bit_process_time_hms:
                    case DataType.DT_32_bit_process_time_dhm:
                    case DataType.DT_32_bit_process_time:
                        // Time types are the only ones that also pass Parameter as navigation
                        // data; Build still runs afterwards.
                        await _navigationService.NavigateToModalAsync<TimePickerViewModel>(Parameter, false);
                        break;
                    case DataType.DT_signed_integer:
                    case DataType.DT_8_bit_signed_integer:
                    case DataType.DT_16_bit_signed_integer:
                    case DataType.DT_24_bit_signed_integer:
                    case DataType.DT_32_bit_signed_integer:
                    case DataType.DT_16_bit_float_integer:
                    case DataType.DT_unsigned_integer:
                    case DataType.DT_8_bit_unsigned_integer:
                    case DataType.DT_16_bit_unsigned_integer:
                    case DataType.DT_24_bit_unsigned_integer:
                    case DataType.DT_32_bit_unsigned_integer:
                    case DataType.DT_64_bit_unsigned_integer:
                    case DataType.DT_16_bit_float:
                    case DataType.DT_32_bit_float:
                    case DataType.DT_64_bit_float:
                    case DataType.DT_24_bit_date:
                    case DataType.DT_32_bit_date:
                        // Numeric and date types use the percentage editor only off UWP and only
                        // when a factor other than "1" is set; for example, Factor "0.5" on
                        // Android opens PercentageViewModel, while Factor "1" or an empty factor
                        // opens SignedIntViewModel.
                        if (DeviceDealsPercentageViewModel() && ParameterHasFactor())
                        {                            
                            await _navigationService.NavigateToModalAsync<PercentageViewModel>(false);
                        }
                        else
                        {
                            await _navigationService.NavigateToModalAsync<SignedIntViewModel>(false);
                        }
                        break;
                    case DataType.DT_8_bit_level_light:
                    case DataType.DT_8_bit_level_shutter:
                        await _navigationService.NavigateToModalAsync<SignedIntViewModel>(false);
                        break;
                    // Only keep on windows they are not managing correctly percentage entry
                    case DataType.DT_8_bit_percentage:
                        // Plain percentage types choose the percentage editor on every platform
                        // except UWP, without the factor check.
                        if(DeviceDealsPercentageViewModel())
                        {
                            await _navigationService.NavigateToModalAsync<PercentageViewModel>(false);
                        }
                        else  // On UWP does not deal with SpanString___
                        {
                            await _navigationService.NavigateToModalAsync<SignedIntViewModel>(false);
                        }
                        break;
                    case DataType.DT_8_bit_bitmap:
                    case DataType.DT_16_bit_bitmap:
                    case DataType.DT_24_bit_bitmap:
                    case DataType.DT_32_bit_bitmap:
                        await _navigationService.NavigateToModalAsync<BitmapViewModel>(false);
                        break;
                    case DataType.DT_x_bit_string:
                    case DataType.DT_112_bit_string_ascii:
                        await _navigationService.NavigateToModalAsync<StringViewModel>(false);
                        break;
                    case DataType.DT_32_ip_V4_address:
                        await _navigationService.NavigateToModalAsync<IPV4ViewModel>(false);
                        break;
                    case DataType.DT_128_ip_V6_address:
                        await _navigationService.NavigateToModalAsync<IPV6ViewModel>(false);
                        break;
                    case DataType.DT_time_scheduling:
                        await _navigationService.NavigateToModalAsync<TimeSchedulerViewModel>(false);
                        break;
                    case DataType.DT_code_sim:
                        await _navigationService.NavigateToModalAsync<CodeSIMViewModel>(false);
                        break;
                    // Other settable types have no editor; returning here also skips Build, since
                    // no new modal was opened.
                    default:
                        return;
                }
                ((DataTypeViewModel)_navigationService.GetCurrentModalViewModel()).Build(Parameter);
            }
            else
            {
                // A read-only parameter opens a modal only for sensor status, which uses the same
                // Build handoff.
                if (Parameter.DataType != DataType.DT_sensor_status)
                    return;

                await _navigationService.NavigateToModalAsync<SensorStatusViewModel>(false);
                ((DataTypeViewModel)_navigationService.GetCurrentModalViewModel()).Build(Parameter);
            }
        }

        /// <summary>
        /// UWP is the one platform routed away from PercentageViewModel.
        /// </summary>
        private static bool DeviceDealsPercentageViewModel() => Device.RuntimePlatform != Device.UWP;

        /// <summary>
        /// The check is textual, so only the exact string "1" means no factor; "1.0" still counts
        /// as a factor.
        /// </summary>
        private bool ParameterHasFactor() => !string.IsNullOrEmpty(Parameter.Factor) && Parameter.Factor != "1";

        /// <summary>
        /// Maps the battery type decoded from the raw value to a translated label in Value; an
        /// unrecognised type gives an empty string.
        /// </summary>
        private void ApplyBatteryTypeTraductions()
        {
            switch (this.GetBatteryType())
            {
                case BatteryType.ConstantPower:
                    Value = _resourceService.GetTranslationFromKey("ConstantPower");
                    break;
                case BatteryType.Rechargeable:
                    Value = _resourceService.GetTranslationFromKey("RechargeableBattery");
                    break;
                case BatteryType.Disposable:
                    Value = _resourceService.GetTranslationFromKey("DisposableBattery");
                    break;
                case BatteryType.BatteryLess:
                    Value = _resourceService.GetTranslationFromKey("BatteryLess");
                    break;
                default:
                    Value = string.Empty;
                    break;
            }
        }

        private void ApplyBatteryLevelTraductions()
        {
            // Battery-less devices have no level, so Value2 keeps whatever it held, which is null
            // right after construction.
            if (this.GetBatteryType() == BatteryType.BatteryLess)
            {
                return;
            }
            // The level is decoded from the same raw Parameter.Value that holds the type; an
            // unknown level clears Value2.
            var batteryLevel = ParameterHelper.GetBatteryLevel(Parameter.Value);
            switch (batteryLevel)
            {
                case BatteryLevel.Critical:
                    Value2 = _resourceService.GetTranslationFromKey("Critical");
                    break;
                case BatteryLevel.OneThird:
                    Value2 = _resourceService.GetTranslationFromKey("ThirtyThreePercent");
                    break;
                case BatteryLevel.TwoThird:
                    Value2 = _resourceService.GetTranslationFromKey("SixtySixPercent");
                    break;
                case BatteryLevel.Full:
                    Value2 = _resourceService.GetTranslationFromKey("OneHundredPercent");
                    break;
                default:
                    Value2 = string.Empty;
                    break;
            }
        }

        private BatteryType GetBatteryType() => ParameterHelper.GetBatteryType(Parameter.Value);

        private string ComputeSecondTitle(DataType type) =>
            type == DataType.DT_battery_infos ? _resourceService.GetTranslationFromKey("Level") : string.Empty;

        private void ParameterCheck(object obj) => IsSelected = !IsSelected;

        /// <summary>
        /// Builds one coloured span per bitmap flag, using the first character of the flag's
        /// translated name. A span gets the base colour when every bit of the flag's mask is set in
        /// Parameter.Value, and grey otherwise. With value "5" and masks 1, 2 and 4, the first and
        /// third letters are coloured and the second is grey. An unparsable value counts as 0, so
        /// every non-zero mask comes out grey.
        /// </summary>
        private FormattedString ComputeBitmapValue()
        {
            var newVal = new FormattedString();
            int.TryParse(Parameter.Value, out var byteParameter);

            // Pink and gray apply only when Application.Current is null; otherwise the colours
            // come from the app resources, which must contain all three keys read below.
            var baseColor = Color.Pink;
            var grayColor = Color.Gray;

            if (Application.Current != null)
            {
                // IsChanged selects ParameterChangedColor over ParameterDefaultColor for set
                // flags.
                baseColor = IsChanged ? (Color)Application.Current.Resources["ParameterChangedColor"] : (Color)Application.Current.Resources["ParameterDefaultColor"];
                grayColor = (Color)Application.Current.Resources["GreyList"];
            }
                       
            ParameterHelper.GetBitmapDictionary(Parameter).ForEach(d =>
            {
                ParameterHelper.GetBitmapDictionary(Parameter).TryGetValue(d.Key, out var val);
                var colorForText = ((byteParameter & val) == val) ? baseColor : grayColor;
                newVal.Spans.Add(new Span { ForegroundColor = colorForText, Text = _equipmentConfigurationService.GetTradForKey(d.Key, AppResources.Language)[0].ToString() });
            });


            return newVal;
        }

        /// <summary>
        /// The dialog task is started but not awaited, so the command returns at once; without a
        /// description, a tap does nothing.
        /// </summary>
        private void ShowInfo(object obj)
        {
            if (HaveDescription)
            {
                _dialogService.ShowMessageAsync(ConfigurationObjectHelper.GetInternalizationText(Parameter),
                ConfigurationObjectHelper.GetInternalizationDescription(Parameter), _resourceService.GetTranslationFromKey("Ok"));
            }
        }

        /// <summary>
        /// WEBVIEW opens the BaesViewModel modal and builds it with this parameter, while CMDE
        /// sends the parameter as a BLE command for the product being configured; other types do
        /// nothing.
        /// </summary>
        private async Task MakeCustomAction()
        {
            switch (Parameter.DataType)
            {
                case DataType.WEBVIEW:
                    await _navigationService.NavigateToModalAsync<BaesViewModel>(false);
                    ((DataTypeViewModel)_navigationService.GetCurrentModalViewModel()).Build(Parameter);
                    break;
                case DataType.CMDE:
                    await _bleMessagingService.SendCommandMessage(_equipmentConfigurationService.ProductSettings.ConfigurationProduct, Parameter);
                    break;
            }
        }
    }
}
