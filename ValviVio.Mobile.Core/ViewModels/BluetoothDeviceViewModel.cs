using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models.Ble;
using NS.Common.Xamarin.Forms.ViewModels;
using Plugin.BluetoothLE;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    /// <summary>
    /// A gateway row of the found and managed gateway lists.
    /// </summary>
    public class BluetoothDeviceViewModel : ViewModelBase
    {
        private bool _selected;
        private bool _isFavorite;

        public BluetoothDeviceViewModel(BleDevice device)
        {
            Device = device;
            GatewayPic = FormattedText.ImageWithText(20, '\ue994', "icomoon");
            CheckPic = FormattedText.ImageWithText(16, '\uEA10', "icomoon");
        }

        public BleDevice Device { get; }

        public string DeviceName => Device.Name;

        /// <summary>
        /// The device was listed among the phone's paired devices rather than found by the scan.
        /// </summary>
        public bool IsPaired => Device.IsFromAppaired;

        public bool IsConnected => Device.Device?.Status == ConnectionStatus.Connected;

        public FormattedString GatewayPic { get; }

        public FormattedString CheckPic { get; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }
    }
}
