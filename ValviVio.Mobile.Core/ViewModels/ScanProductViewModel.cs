using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.FileExplorer;
using ValviVio.Mobile.Services.Enums.FileExplorer;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Battery;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    /// <summary>
    /// Scan screen: the gateway scans the product in front of it, the product is identified by its
    /// family (Nitoo, CP or NFC) and shown on the device found screen. Without a gateway only the
    /// saved settings can be loaded.
    /// </summary>
    public class ScanProductViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IBleMessagingService _bleMessagingService;
        private readonly INfcCommunicationService _nfcCommunicationService;
        private readonly IEquipmentConfigurationService _equipmentService;
        private readonly IResourceService _resourceService;

        private bool _isScanning;
        private bool _nfcOverlay;
        private bool _isToastVisible;
        private string _toastText;
        private string _gatewayName;
        // Bumped by each scan and by StopScan, so the answer of a stopped scan is dropped.
        private int _scanNumber;

        public ScanProductViewModel(INavigationService navigationService, IBleMessagingService bleMessagingService,
            INfcCommunicationService nfcCommunicationService, IEquipmentConfigurationService equipmentService,
            IBatteryService batteryService, IPairingStatusService statusService, IResourceService resourceService)
        {
            _navigationService = navigationService;
            _bleMessagingService = bleMessagingService;
            _nfcCommunicationService = nfcCommunicationService;
            _equipmentService = equipmentService;
            _resourceService = resourceService;
            BatteryService = batteryService;
            StatusService = statusService;

            ScanPic = FormattedText.ImageWithText(100, '\uE91C', "calberixV1");
            Scan = new Command(async () => await ScanProduct());
            StopScan = new Command(() => { _scanNumber++; SetScanning(false); });
            LoadSettings = new Command(async () => await _navigationService.NavigateToAsync<SitesViewModel>(
                new Dictionary<string, object> { { "SaveAsConfiguration", MenuConfigurationAction.LoadParameters } }));
            ShowInfoCmd = new Command(async () => await _navigationService.NavigateToModalAsync<InfoViewModel>(false));
        }

        public ICommand Scan { get; }

        public ICommand StopScan { get; }

        public ICommand LoadSettings { get; }

        public ICommand ShowInfoCmd { get; }

        public IBatteryService BatteryService { get; }

        public IPairingStatusService StatusService { get; }

        public FormattedString ScanPic { get; }

        public string GatewayName
        {
            get => _gatewayName;
            set => SetProperty(ref _gatewayName, value);
        }

        public bool IsScanning
        {
            get => _isScanning;
            set => SetProperty(ref _isScanning, value);
        }

        public bool IsNotScanning => !IsScanning;

        /// <summary>
        /// The scanned product is an NFC one: the user holds it on the gateway's tag.
        /// </summary>
        public bool NfcOverlay
        {
            get => _nfcOverlay;
            set => SetProperty(ref _nfcOverlay, value);
        }

        public bool IsToastVisible
        {
            get => _isToastVisible;
            set => SetProperty(ref _isToastVisible, value);
        }

        public string ToastText
        {
            get => _toastText;
            set => SetProperty(ref _toastText, value);
        }

        /// <summary>
        /// Called once the gateway is connected: names it and tells the user.
        /// </summary>
        public void Build(BluetoothDeviceViewModel gateway)
        {
            GatewayName = gateway.DeviceName;
            _ = ShowToast("<<" + gateway.DeviceName + ">> " + AppResources.ConnectedSmile);
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            SetScanning(false);
            return Task.CompletedTask;
        }

        private async Task ScanProduct()
        {
            int scan = ++_scanNumber;
            SetScanning(true);
            bool identified = await IdentifyProduct();
            if (scan != _scanNumber) return;

            SetScanning(false);
            if (identified)
                await _navigationService.NavigateToAsync<DeviceFoundViewModel>(false);
            else
                await ShowToast(_resourceService.GetTranslationFromKey("NoDeviceFound"));
        }

        /// <summary>
        /// The scan answer gives the product's application key and variant; the reference and
        /// firmware are then read by the family's own requests. False when any step fails.
        /// </summary>
        private async Task<bool> IdentifyProduct()
        {
            try
            {
                var scanAnswer = (ScanMediaPayload)(await _bleMessagingService.Scan()).Payload;
                switch (scanAnswer.Application)
                {
                    case ApplicationKey.IrNitoo:
                        var (reference, firmware) = await _bleMessagingService.RequestNitooReference((byte)scanAnswer.VariantCode);
                        if (string.IsNullOrEmpty(firmware))
                            firmware = await _bleMessagingService.RequestNitooFirmware();
                        _equipmentService.SetUpProduct(scanAnswer.Application, null, reference, null, firmware, null, scanAnswer.VariantCode);
                        return true;
                    case ApplicationKey.IrCP:
                        string cpReference = await _bleMessagingService.RequestCpReference();
                        _equipmentService.SetUpProduct(scanAnswer.Application, null, cpReference, null, await _bleMessagingService.RequestCPFirmware());
                        return true;
                    case ApplicationKey.Nfc:
                        NfcOverlay = true;
                        using (INfcTransaction transaction = await _nfcCommunicationService.StartNewTransaction())
                        {
                            var identification = await _nfcCommunicationService.RequestNfcProductIdentificationWithoutCache(transaction);
                            _equipmentService.SetUpProduct(scanAnswer.Application, identification.MacAdress, identification.Reference, null,
                                identification.SoftwareVersion, identification.ProductId);
                            _equipmentService.SetUpNFCIdentification(identification);
                            _equipmentService.CurrentNFCProductUiid = await _nfcCommunicationService.RequestUIIDNFC(transaction);
                        }
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        private void SetScanning(bool isScanning)
        {
            IsScanning = isScanning;
            OnPropertyChanged(nameof(IsNotScanning));
            if (!isScanning) NfcOverlay = false;
        }

        private async Task ShowToast(string text)
        {
            ToastText = text;
            IsToastVisible = true;
            await Task.Delay(2500);
            // A later toast (no product found just after connecting) stays its own time.
            if (ToastText == text) IsToastVisible = false;
        }
    }
}
