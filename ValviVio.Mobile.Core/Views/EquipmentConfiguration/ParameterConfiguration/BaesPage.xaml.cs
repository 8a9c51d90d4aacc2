/*
 * Passes each message from hybridWebView to the view model's ParseJavascript and, on iOS, spins
 * the gif while the page is shown. The constructor and OnAppearing start Animate, OnDisappearing
 * clears _animating so the loop stops after its current turn, and _animationLoopRunning prevents a
 * second parallel loop.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaesPage : ContentPage
    {
        private readonly BaesViewModel _bindingContext;
        private bool _animating;
        private bool _animationLoopRunning;

        public BaesPage ()
        {
            InitializeComponent();

            _bindingContext = BindingContext as BaesViewModel;

            hybridWebView.RegisterAction(data => { _bindingContext.ParseJavascript(data); });

            // gif exists only on iOS and UWP; Android shows an ActivityIndicator instead.
            if (Device.RuntimePlatform.Equals(Device.iOS))
                Animate().ContinueWith((agg) => { return Task.FromResult(true); });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform.Equals(Device.iOS))
                Animate().ContinueWith((agg) => { return Task.FromResult(true); });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _animating = false;
        }


        private async Task Animate()
        {
            _animating = true;
            // A call made while the loop still runs only sets _animating again, so a quick
            // disappear-then-appear keeps the existing loop instead of starting another.
            if (_animationLoopRunning)
                return;
            _animationLoopRunning = true;
            try
            {
                while (_animating)
                {
                    await gif.RotateTo(360, 1500, Easing.Linear);
                    // Snap back to 0 so the next turn to 360 moves again; from 360 it would stay
                    // still.
                    await gif.RotateTo(0, 0);
                }
            }
            finally
            {
                // Cleared in finally so a later OnAppearing can start a fresh loop even if a
                // rotation throws.
                _animationLoopRunning = false;
            }
        }
    }
}
