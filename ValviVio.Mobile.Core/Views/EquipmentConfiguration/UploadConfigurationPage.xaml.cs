/*
 * Spins the page's gif on iOS while the page is shown: the constructor starts a rotation loop,
 * leaving cancels it through the shared token source, and reappearing swaps in a fresh source and
 * restarts.
 */
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadConfigurationPage : ContentPage
    {
        /// <summary>
        /// A cancelled source stays cancelled, so OnAppearing must replace it before restarting.
        /// </summary>
        private CancellationTokenSource _animationCts = new CancellationTokenSource();
        public UploadConfigurationPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform.Equals("iOS"))
            {
                Animate().ContinueWith(task => Task.FromResult(true));
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Restarting only after a cancel keeps the first appearance from running a second loop
            // beside the constructor's.
            if (Device.RuntimePlatform.Equals("iOS") && _animationCts.IsCancellationRequested)
            {
                _animationCts = new CancellationTokenSource();
                Animate().ContinueWith(task => Task.FromResult(true));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _animationCts.Cancel();
            // gif exists only on iOS and UWP.
            gif?.CancelAnimations();
        }

        private async Task Animate()
        {
            // The token is taken once, so replacing the source later cannot revive this loop.
            var token = _animationCts.Token;
            while (!token.IsCancellationRequested)
            {
                await gif.RotateTo(360, 1500, Easing.Linear);
                // Snapping back to 0 instantly gives the next turn a full 360 degrees to animate.
                await gif.RotateTo(0, 0);
            }
        }
    }
}
