using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadConfigurationPage : ContentPage
    {
        public UploadConfigurationPage()
        {
            InitializeComponent();

            // Android shows an ActivityIndicator instead of this image, so only iOS runs the spin
            // loop.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                Animate().ContinueWith(task => Task.FromResult(true));
            }

        }

        private async Task Animate()
        {
            while (true)
            {
                await gif.RotateTo(360, 1500, Easing.Linear);
                // Snap back to 0 so the next RotateTo(360) spins a full turn again.
                await gif.RotateTo(0, 0);
            }
        }
    }
}
