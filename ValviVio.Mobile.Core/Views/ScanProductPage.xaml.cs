/*
 * Builds the page and, on iOS only, starts an endless spin of the gif element: a 1.5-second linear
 * turn to 360 degrees, then an instant reset to 0.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanProductPage : ContentPage
    {
        public ScanProductPage()

        {
            InitializeComponent();

            if (Device.RuntimePlatform?.Equals("iOS") == true ||
                Device.RuntimePlatform?.Equals(Device.iOS) == true)
            {
                // Not awaited, so the constructor returns while the loop keeps running.
                Animate().ContinueWith((a) => Task.FromResult(true));
            }
        }

        private async Task Animate()
        {
            while (true)
            {
                await gif.RotateTo(360, 1500, Easing.Linear);
                // Snapping back to 0 lets the next turn to 360 rotate a full circle again.
                await gif.RotateTo(0, 0);
            }
        }
    }
}
