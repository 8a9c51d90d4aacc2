/*
 * Lists the Bluetooth gateways the adapter knows and lets the user toggle a selection on each row,
 * clear the stored favorite gateway, or remove the selected gateways. BuildDeviceList fills
 * Devices each time the page is navigated to. It runs again whenever a BleStatusChanged message
 * reports a status other than Connected, and it matches the stored "GatewayName" against device
 * names to flag the favorite. Deleting the favorite only clears its flag and the stored "UUID" and
 * "GatewayName" keys. Deleting selected gateways asks for confirmation if any of them is
 * connected, then drops them from the list, and unpairs them through the BLE service only on
 * Android.
 */
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Models.Ble;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.Ble.CustomBle;
using ValviVio.Mobile.Services.Services.Storage;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class GatewayManagementViewModel : ViewModelBase
    {
        private readonly IBleAdapter _bleAdapter;
        private readonly IResourceService _resourceService;
        private readonly IStorageService _storageService;
        private readonly IMessagingService _messagingService;
        private readonly IBleSpecificService _bleService;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Device flagged by the last BuildDeviceList that found a name match;
        /// DeleteFavoriteGateway acts on it, and it stays null until such a match happens.
        /// </summary>
        private BluetoothDeviceViewModel _favoriteGateway;

        public GatewayManagementViewModel(IBleAdapter bleAdapter, IResourceService resourceService, IStorageService storageService, IMessagingService messagingService, IBleSpecificService bleService, IDialogService dialogService)
        {
            _bleAdapter = bleAdapter;
            _resourceService = resourceService;
            _storageService = storageService;
            _messagingService = messagingService;
            _bleService = bleService;
            _dialogService = dialogService;
            Title = _resourceService.GetTranslationFromKey("GatewaysPaired").ToUpper();
            Devices = new ObservableCollection<BluetoothDeviceViewModel>();
            ItemTappedCmd = new Command<ItemTappedEventArgs>(ItemTapped);
            DeleteFavoriteGatewayCmd = new Command(DeleteFavoriteGateway);
            DeleteSelectedPairedGatewaysCmd = new Command(async p => await DeleteSelectedPairedGateways());
            // Messages are handled asynchronously; BleStatusChanged decides which statuses trigger
            // a rebuild.
            _messagingService.Subscribe<BleStatusMessage>(this, "BleStatusChanged", async m => await BleStatusChanged(m));
        }

        public ObservableCollection<BluetoothDeviceViewModel> Devices { get; set; }
        public ICommand ItemTappedCmd { get; set; }
        public ICommand DeleteFavoriteGatewayCmd { get; set; }
        public ICommand DeleteSelectedPairedGatewaysCmd { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return BuildDeviceList();
        }

        private async Task BuildDeviceList()
        {
            // Paired devices are used first; connected devices are queried only when the paired
            // list is empty, and a null result from that second call becomes an empty list before
            // the Select below.
            var bleDevices = await _bleAdapter.GetPairedDevices("Calberix");
            if (!bleDevices.Any())
                bleDevices = await _bleAdapter.GetConnectedDevices("Calberix") ?? new List<BleDevice>();

            var devices = bleDevices.Select(d => new BluetoothDeviceViewModel(d));

            // Clearing and refilling keeps the same bound ObservableCollection instance, so views
            // receive change notifications without Devices being replaced.
            Devices.Clear();
            foreach (var d in devices)
                Devices.Add(d);

            // The favorite is found by exact device name; if nothing matches, no device is flagged
            // and _favoriteGateway keeps whatever it held before.
            var retrieveRes = RetrieveFavoriteGatewayName();
            if (retrieveRes.isPresent)
            {
                var favoriteGateway = Devices.FirstOrDefault(d => d.DeviceName == retrieveRes.name);
                if (favoriteGateway != null)
                {
                    _favoriteGateway = favoriteGateway;
                    favoriteGateway.IsFavorite = favoriteGateway != null;
                }
            }
        }

        private void ItemTapped(ItemTappedEventArgs args)
        {
            if (args.Item is BluetoothDeviceViewModel device)
            {
                // Tapping only flips Selected; DeleteSelectedPairedGateways later reads these
                // flags.
                device.Selected = !device.Selected;
            }
        }

        /// <summary>
        /// Returns (false, empty) when nothing is stored under "GatewayName", so callers test
        /// isPresent rather than the string.
        /// </summary>
        private (bool isPresent, string name) RetrieveFavoriteGatewayName()
        {
            if (!_storageService.TryRead<string>("GatewayName", out var name))
                return (false, string.Empty);
            return (true, name);
        }

        private void DeleteFavoriteGateway()
        {
            // Does nothing until BuildDeviceList has matched a favorite; the device itself stays
            // in the list, only its flag and the two stored keys are cleared.
            if (_favoriteGateway != null)
            {
                _favoriteGateway.IsFavorite = false;
                _storageService.RemoveProperty("UUID");
                _storageService.RemoveProperty("GatewayName");
            }
        }

        private async Task DeleteSelectedPairedGateways()
        {
            // ToList takes a snapshot of the selection so the Remove loop below does not change
            // the collection that Where is enumerating.
            var gatewaysToRemove = Devices.Where(d => d.Selected).ToList();
            // The prompt appears only when at least one selected gateway is connected; unconnected
            // selections are removed without asking, and an empty selection changes nothing.
            if (gatewaysToRemove.Any(g => g.IsConnected))
            {
                // ask for confirmation
                var confirmed = await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("GatewayUnpairMessageTitle"),
                    _resourceService.GetTranslationFromKey("GatewayUnpairMessageConfirmation"),
                    _resourceService.GetTranslationFromKey("Yes"),
                    _resourceService.GetTranslationFromKey("No"));

                if (!confirmed)
                    return;
            }

            // remove devices from view
            foreach (var g in gatewaysToRemove)
                Devices.Remove(g);

            // On other platforms nothing here unpairs the gateways, so a later BuildDeviceList
            // lists them again if the adapter still reports them.
            if (Device.RuntimePlatform == Device.Android)
                _bleService.UnpairDevices(gatewaysToRemove.Select(device => device.Device).ToList());
        }

        private async Task BleStatusChanged(BleStatusMessage bleStatusMessage)
        {
            // Every status other than Connected triggers a full rebuild of the list.
            if (bleStatusMessage.ConnectionStatus != Plugin.BluetoothLE.ConnectionStatus.Connected)
                await BuildDeviceList();
        }
    }
}
