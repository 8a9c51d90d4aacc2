/*
 * Presents the Bluetooth devices found by a scan and lets the user connect to one. RefreshList
 * clears Devices, scans for names restricted to "Calberix" and "OTA", and passes the result to
 * Build. Build sorts the devices by name and preselects the gateway whose name matches the one
 * saved in storage. ConnectDevice then routes the selected device by name: a gateway is connected,
 * paired and handed to the scan screen, while an OTA device opens the bootloader. Selection is
 * tracked both in _selectedDevice and in each item's Selected flag, and the SelectedItem setter
 * keeps the two in step.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.Bootloader;
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.Storage;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class GatewayFoundViewModel : ViewModelBase
    {
        private readonly IResourceService _resourceService;
        private readonly IPlatformSpecificService _platformSpecificService;
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IBleService _bleService;
        private readonly IBleAdapter _bleAdapter;
        private readonly IStorageService _storageService;

        /// <summary>
        /// Backing field of SelectedItem. Build writes it directly to preselect the favourite
        /// gateway.
        /// </summary>
        private BluetoothDeviceViewModel _selectedDevice;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="bleService"></param>
        /// <param name="dialogService"></param>
        /// <param name="platformSpecificService"></param>
        /// <param name="resourceService"></param>
        /// <param name="bleAdapter"></param>
        /// <param name="storageService"></param>
        public GatewayFoundViewModel(INavigationService navigationService, IBleService bleService, IDialogService dialogService,
            IPlatformSpecificService platformSpecificService, IResourceService resourceService, IBleAdapter bleAdapter, IStorageService storageService)
        {
            _resourceService = resourceService;
            _platformSpecificService = platformSpecificService;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _bleService = bleService;
            _bleAdapter = bleAdapter;
            _storageService = storageService;

            ManualPairingCmd = new Command(async () =>
            {
                await _navigationService.NavigateToAsync<BlueToothPairingViewModel>(false);
            });
            ConnectCmd = new Command(async () => { await ConnectDevice(); });
            RefreshCmd = new Command(async () => { await RefreshList(); });

            Devices = new ObservableCollection<BluetoothDeviceViewModel>();

            Title = _resourceService.GetTranslationFromKey("GatewayFound").ToUpper();
        }

        /// <summary>
        /// Gets or sets the manual pairing cmd
        /// </summary>
        public Command ManualPairingCmd { get; }

        /// <summary>
        /// Gets or sets the connect command
        /// </summary>
        public Command ConnectCmd { get; }

        /// <summary>
        /// Gets or sets the refresh cmd
        /// </summary>
        public Command RefreshCmd { get; }

        /// <summary>
        /// Gets or sets the devices
        /// </summary>
        public ObservableCollection<BluetoothDeviceViewModel> Devices { get; set; }

        /// <summary>
        /// Gets or sets the selected item
        /// </summary>
        public BluetoothDeviceViewModel SelectedItem
        {
            get => _selectedDevice;
            set
            {
                // The previous item is always unmarked first. So re-assigning the item that is
                // already selected keeps it as the selected item but leaves its Selected flag
                // false, because SetProperty then reports no change and the setter returns early.
                if (_selectedDevice != null)
                    _selectedDevice.Selected = false;

                var hasChanged = SetProperty(ref _selectedDevice, value);


                if (value == null || !hasChanged) return;

                _selectedDevice.Selected = true;
            }
        }

        /// <summary>
        /// Nothing is loaded here. The list is filled only through Build, either from RefreshList
        /// or from a direct call.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Build appends without clearing, so a caller that rebuilds the list must clear Devices
        /// first, as RefreshList does.
        /// </summary>
        public void Build(List<BleDevice> detectedDevices)
        {
            string favoriteGatewayName = TryLoadFavoriteGatewayName();

            detectedDevices.OrderBy(d => d.Name).ForEach(x =>
            {
                BluetoothDeviceViewModel device = new BluetoothDeviceViewModel(x);

                Devices.Add(device);

                // An empty favourite name matches nothing, and the match is exact. If several
                // devices share the favourite name, the last one in name order ends up in
                // _selectedDevice, while all of them keep Selected true.
                if (!string.IsNullOrEmpty(favoriteGatewayName) && favoriteGatewayName == device.DeviceName)
                {
                    // Written to the field rather than the property, so no change notification is
                    // raised and any previously selected item keeps its flag.
                    _selectedDevice = device;
                    device.Selected = true;
                }
            });
        }

        /// <summary>
        /// Returning to this page, for example after manual pairing, always triggers a fresh scan.
        /// </summary>
        public override async Task OnResumeAfterNavigationGoBack(object navigationData)
        {
            await RefreshList();
        }

        private async Task RefreshList()
        {
            IsBusy = true;

            Devices.Clear();
            // Devices is reported as changed after clearing, on top of the collection's own
            // notifications.
            OnPropertyChanged(nameof(Devices));

            // Only devices matching these two names come back, and these are also the only two
            // names ConnectDevice can route.
            var detectedDevices = await _bleAdapter.Scan(restrictedNames: new[] { "Calberix", "OTA" });

            Build(detectedDevices);

            IsBusy = false;
        }

        private async Task ConnectDevice()
        {
            IsBusy = true;
            if (_selectedDevice != null)
            {
                // Devices with "Calberix" in the name are gateways and are connected and paired;
                // devices with "OTA" in the name go to the bootloader. Any other name does
                // nothing.
                if (_selectedDevice.DeviceName.Contains("Calberix"))
                {
                    if (await _bleService.Connect(_selectedDevice.Device))
                    {
                        // Pairing follows only a successful connection. The navigation below is
                        // awaited before Build, so GetCurrentViewModel returns the new scan view
                        // model, which then receives the selected device.
                        await _platformSpecificService.PairDevice(_selectedDevice.Device);

                        // Go to Scan view
                        await _navigationService.NavigateToAsync<ScanProductViewModel>(true);
                        ((ScanProductViewModel)_navigationService.GetCurrentViewModel()).Build(_selectedDevice);
                    }
                    else
                    {
                        // If the connect fails and no link is up, the user is sent to manual
                        // pairing and the method returns early after clearing the selection. If a
                        // link is still reported as connected, the method falls through to the
                        // common clean-up below.
                        if (!_bleService.IsConnected)
                        {
                            await _navigationService.NavigateToAsync<BlueToothPairingViewModel>(false);
                            SelectedItem = null;
                            IsBusy = false;
                            return;
                        }
                    }
                }
                else if (_selectedDevice.DeviceName.Contains("OTA"))
                {
                    await _navigationService.NavigateToModalAsync<BootloaderViewModel>(false);
                }
            }
            // Clears both the selection and the item's Selected flag through the setter, whichever
            // branch ran.
            SelectedItem = null;
            IsBusy = false;
        }

        private string TryLoadFavoriteGatewayName()
        {
            // A missing key yields an empty string, which Build treats as having no favourite.
            if (!_storageService.TryRead(StorageKey.GatewayName, out string favouriteGatewayName))
            {
                return string.Empty;
            }

            return favouriteGatewayName;
        }
    }
}
