using ValviVio.Mobile.Core.Services;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    /// <summary>
    /// Manual pairing help, opened from the gateway list: pair in the phone's Bluetooth settings,
    /// then rescan.
    /// </summary>
    public class BlueToothPairingViewModel : ViewModelBase
    {
        public BlueToothPairingViewModel(INavigationService navigationService, ISettingsService settingsService)
        {
            // Going back to the gateway list makes it scan again.
            RescanCommand = new Command(async () => await navigationService.GoBack());
            OpenSettingsCommand = new Command(settingsService.OpenBleSettings);
        }

        public ICommand RescanCommand { get; }

        public ICommand OpenSettingsCommand { get; }
    }
}
