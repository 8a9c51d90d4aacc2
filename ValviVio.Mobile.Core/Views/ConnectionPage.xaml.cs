/*
 * Builds the page from its XAML and, on iOS, keeps the gif element spinning forever from a loop
 * started in the constructor.
 */
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionPage : ContentPage
    {
        public ConnectionPage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform?.Equals("iOS") == true || Device.RuntimePlatform?.Equals("iOS") == true)
            {
                // Not awaited, so the constructor returns while the loop runs on.
                Animate().ContinueWith(_ => Task.FromResult(true));
            }
        }

        // Code to get animation loaded on iOS.
        private async Task Animate()
        {
            while (true)
            {
                await gif.RotateTo(360, 1500, Easing.Linear);
                // Snaps back to 0 instantly, so the next 360 target is not already reached.
                await gif.RotateTo(0, 0);
            }
        }
    }
}
