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

        public BaesPage ()
        {
            InitializeComponent();

            _bindingContext = BindingContext as BaesViewModel;

            hybridWebView.RegisterAction(data => { _bindingContext.ParseJavascript(data); });

            // gif exists only on iOS and UWP; Android shows an ActivityIndicator instead.
            if (Device.RuntimePlatform.Equals(Device.iOS))
                Animate().ContinueWith((agg) => { return Task.FromResult(true); });
        }


        private async Task Animate()
        {
            while (true)
            {
                await gif.RotateTo(360, 1500, Easing.Linear);
                // Snap back to 0 so the next turn to 360 moves again; from 360 it would stay
                // still.
                await gif.RotateTo(0, 0);
            }
        }
    }
}
