using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    /// <summary>
    /// Connection screen: scans for the gateways and lists them on the next screen, or lets the
    /// user go on without a gateway.
    /// </summary>
    public class ConnectionViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IBleAdapter _bleAdapter;
        private readonly IResourceService _resourceService;

        private bool _isScanning;
        private bool _connectionFailed;
        private bool _isOfflineEnablable = true;
        private bool _isCancelButtonEnabled;
        private bool _stopped;
        private string _currentGateway;

        public ConnectionViewModel(INavigationService navigationService, IBleAdapter bleAdapter, IResourceService resourceService)
        {
            _navigationService = navigationService;
            _bleAdapter = bleAdapter;
            _resourceService = resourceService;

            GatewayPic = FormattedText.ImageWithText(100, '\ue994', "icomoon");
            Connection = new Command(async () => await Connect());
            StopConnecting = new Command(Stop);
            ContinueCmd = new Command(async () => await _navigationService.NavigateToAsync<ScanProductViewModel>(false));
            ShowInfoCmd = new Command(async () => await _navigationService.NavigateToModalAsync<InfoViewModel>(false));
        }

        public ICommand Connection { get; }

        public ICommand StopConnecting { get; }

        public ICommand ContinueCmd { get; }

        public ICommand ShowInfoCmd { get; }

        public FormattedString GatewayPic { get; }

        public bool IsScanning
        {
            get => _isScanning;
            set => SetProperty(ref _isScanning, value);
        }

        /// <summary>
        /// The last scan found no gateway.
        /// </summary>
        public bool ConnectionFailed
        {
            get => _connectionFailed;
            set => SetProperty(ref _connectionFailed, value);
        }

        /// <summary>
        /// Neither scanning nor failed: the start layout.
        /// </summary>
        public bool IsOfflineEnablable
        {
            get => _isOfflineEnablable;
            set => SetProperty(ref _isOfflineEnablable, value);
        }

        public bool IsCancelButtonEnabled
        {
            get => _isCancelButtonEnabled;
            set => SetProperty(ref _isCancelButtonEnabled, value);
        }

        public string CurrentGateway
        {
            get => _currentGateway;
            set => SetProperty(ref _currentGateway, value);
        }

        private async Task Connect()
        {
            _stopped = false;
            IsOfflineEnablable = false;
            ConnectionFailed = false;
            IsScanning = true;
            IsCancelButtonEnabled = true;

            // The same names as the gateway list's refresh: gateways and gateways in OTA mode.
            List<BleDevice> devices = await _bleAdapter.Scan(restrictedNames: new[] { "Calberix", "OTA" });

            IsCancelButtonEnabled = false;
            IsScanning = false;
            if (!_stopped && devices.Count == 0)
            {
                CurrentGateway = _resourceService.GetTranslationFromKey("GatewayNotDetected");
                ConnectionFailed = true;
                return;
            }

            IsOfflineEnablable = true;
            if (_stopped) return;
            await _navigationService.NavigateToAsync<GatewayFoundViewModel>(false);
            ((GatewayFoundViewModel)_navigationService.GetCurrentViewModel()).Build(devices);
        }

        private void Stop()
        {
            _stopped = true;
            IsCancelButtonEnabled = false;
            _bleAdapter.Stop();
        }
    }
}
