/*
 * Backs an information page that shows the app, smart tool and gateway versions together with a
 * stored TimerNitoo value, and that handles expert code entry and switching the smart tool
 * configuration. OnNavigatedTo reads the versions and the timer from storage, then asks the
 * gateway over BLE for its version, keeping the stored value if that request throws. The Int and
 * PP commands go through SetConfiguration, which applies the new configuration and runs
 * SmartToolCheck, restoring the previous configuration if the check fails. IsPP and IsInt mirror
 * the configuration in force, and Close writes TimerNitoo back to storage before closing the
 * modal.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.SmartTool;
using ValviVio.Mobile.Services.Services.Storage;
using ValviVio.Mobile.Services.Services.User;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ValviVio.Mobile.Core.MultilingualResources;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class InfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Compared with the entered code only when storage holds no "ExpertCode" value.
        /// </summary>
        private const string DefaultExpertCode = "EXPERT_CODE_PLACEHOLDER";

        #region Attributes

        private readonly IResourceService _resourceService;

        private readonly IPlatformSpecificService _platformSpecificService;
        private readonly INavigationService _navigationService;
        private readonly IStorageService _storageService;
        private readonly ISmartToolService _smartToolService;
        private readonly IUserService _userService;
        private readonly IDialogService _dialogService;
        private readonly IBleMessagingService _bleMessagingService;
        private string _versionApp;
        private string _versionSmartTool;
        private string _versionGateway;
        private string _timerNitoo;
        private bool _testMode;
        private string _expertCode;
        private bool _isPP;
        private bool _isInt;

        #endregion Attributes

        public InfoViewModel(IPlatformSpecificService platformSpecificService, INavigationService navigationService, IStorageService storageService, IResourceService resourceService, ISmartToolService smartToolService, IUserService userService, IDialogService dialogService, IBleMessagingService bleMessagingService)
        {
            _resourceService = resourceService;
            _platformSpecificService = platformSpecificService;
            _navigationService = navigationService;
            _storageService = storageService;
            _smartToolService = smartToolService;
            _userService = userService;
            _dialogService = dialogService;
            _bleMessagingService = bleMessagingService;

            CloseCmd = new Command(Close);
            CheckSmartToolCmd = new Command(async () => await SmartToolCheck());
            SubmitCmd = new Command(Submit);
            // Running this in the constructor makes IsPP and IsInt match the service's
            // configuration before the page is first shown.
            SetSmartToolsInfos(_smartToolService.Configuration);
            SetIntCmd = new Command(async () => await SetIntAndCheck());
            SetPPCmd = new Command(async () => await SetPPAndCheck());
        }

        public ICommand CloseCmd { get; }

        public ICommand CheckSmartToolCmd { get; }

        public ICommand SubmitCmd { get; }

        public ICommand SetIntCmd { get; }

        public ICommand SetPPCmd { get; }

        public string VersionApp
        {
            get { return _versionApp; }
            set { SetProperty(ref _versionApp, value); }
        }

        public string VersionSmartTool
        {
            get { return _versionSmartTool; }
            set { SetProperty(ref _versionSmartTool, value); }
        }

        public string VersionGateway
        {
            get { return _versionGateway; }
            set { SetProperty(ref _versionGateway, value); }
        }

        /// <summary>
        /// Text bound to the page; Close parses it back to an int, so text that is not numeric ends
        /// up stored as 4000.
        /// </summary>
        public string TimerNitoo
        {
            get { return _timerNitoo; }
            set { SetProperty(ref _timerNitoo, value); }
        }

        public bool TestMode
        {
            get { return _testMode; }
            set { SetProperty(ref _testMode, value); }
        }

        public bool IsPP
        {
            get => _isPP;
            set => SetProperty(ref _isPP, value);
        }

        public bool IsInt
        {
            get => _isInt;
            set => SetProperty(ref _isInt, value);
        }

        public string ExpertCode
        {
            get => _expertCode;
            set => SetProperty(ref _expertCode, value);
        }

        /// <summary>
        /// Not backed by a field: reads and writes go straight to the user service, so every reader
        /// of that service sees the same value, and the setter raises PropertyChanged itself
        /// because SetProperty needs a backing field.
        /// </summary>
        public bool IsExpert
        {
            get => _userService.IsExpert;
            set
            {
                _userService.IsExpert = value;
                OnPropertyChanged(nameof(IsExpert));
            }
        }

        public override async Task OnNavigatedTo(object navigationData)
        {
            Title = _resourceService.GetTranslationFromKey("Informations").ToUpper();
            VersionApp = _platformSpecificService.Version;
            _storageService.TryRead("VersionStorageKey", out string versionST);
            // An empty or missing stored version is displayed as "1.0.12".
            VersionSmartTool = string.IsNullOrEmpty(versionST) ? "1.0.12" : versionST;
            _storageService.TryRead("GatewayVersionKey", out string versionG);
            _storageService.TryRead<int>("TimerNitoo", out var timer);
            // A timer value of 0 is replaced by 4000, which is both displayed and written back to
            // storage.
            if (timer == 0)
            {
                timer = 4000;
                _storageService.AddOrUpdateProperty("TimerNitoo", timer);
            }
            TimerNitoo = timer.ToString();
            // The stored gateway version is shown first and is replaced below if the gateway
            // answers.
            VersionGateway = versionG;
            TestMode = false;
            try
            {
                // The casts expect a Message carrying a VersionPayload; any exception here,
                // including an InvalidCastException from a reply of another type, is caught, and
                // the stored version stays on screen.
                VersionGateway = ((VersionPayload)((Message)await _bleMessagingService.RequestVersionMessage()).Payload).VersionValue;
            }
            catch
            {
                System.Console.WriteLine("Version can't be read");
            }
        }

        private async Task<bool> SmartToolCheck()
        {
            IsBusy = true;
            await Task.Delay(333);
            // After the check, the displayed version is re-read from storage with the same
            // "1.0.12" fallback used in OnNavigatedTo.
            var isSuccess = await _smartToolService.CheckXMLversion(true);
            _storageService.TryRead("VersionStorageKey", out string versionST);
            VersionSmartTool = string.IsNullOrEmpty(versionST) ? "1.0.12" : versionST;
            IsBusy = false;
            var title = AppResources.SmartToolUpdateMessageTitle;
            var message = isSuccess ? AppResources.SmartToolUpdateConfirmationMessage : AppResources.SmartToolUpdateFailedMessage;
            await _dialogService.ShowMessageAsync(title, message, AppResources.Ok);
            // SetConfiguration uses this result to decide whether to keep the new configuration.
            return isSuccess;
        }

        private void Close(object obj)
        {
            // Example: "abc" or "0" parses to 0 and 4000 is stored; "2500" is stored as 2500.
            int.TryParse(TimerNitoo, out var t);
            _storageService.AddOrUpdateProperty("TimerNitoo", t == 0 ? 4000 : t);
            _navigationService.CloseModal();
        }

        private void Submit(object obj)
        {
            // A stored "ExpertCode" replaces DefaultExpertCode as the expected code.
            var success = _storageService.TryRead<string>("ExpertCode", out var value);
            string defaultCode = success ? value : DefaultExpertCode;
            // Exact, case-sensitive comparison; a wrong code sets IsExpert to false even if it was
            // true before, and the entry is cleared in both cases.
            var isCorrect = ExpertCode == defaultCode;
            IsExpert = isCorrect;
            ExpertCode = string.Empty;
            if (!isCorrect)
                _dialogService.ShowWarningMessage(AppResources.IncorrectExpertCode, AppResources.IncorrectExpertCodeMessage, AppResources.Ok);
        }

        private async Task SetPPAndCheck()
        {
            await SetConfiguration(SmartToolConfigurations.preprod);
        }

        private async Task SetConfiguration(SmartToolConfigurations config)
        {
            var last = _smartToolService.Configuration;
            // The new configuration is set before SmartToolCheck runs; on failure the previous
            // value is put back and IsPP and IsInt are left unchanged.
            _smartToolService.Configuration = config;
            if (await SmartToolCheck())
                SetSmartToolsInfos(config);
            else
                _smartToolService.Configuration = last;
        }

        private void SetSmartToolsInfos(SmartToolConfigurations config)
        {
            // Both flags are false for any configuration other than preprod and int.
            IsPP = config.Equals(SmartToolConfigurations.preprod);
            IsInt = config.Equals(SmartToolConfigurations.@int);
        }

        private async Task SetIntAndCheck()
        {
            await SetConfiguration(SmartToolConfigurations.@int);
        }
    }
}
