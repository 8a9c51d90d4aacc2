/*
 * Treats every appearance after the first as a return, calling the view model's
 * OnResumeAfterNavigationGoBack with null when the binding context is a ViewModelBase.
 */
using ValviVio.Mobile.Core.ViewModels;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceFoundPage : ContentPage
    {
        bool _firstAppeared = true;

        public DeviceFoundPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The first call is the initial display, so it only clears the flag; a
            // non-ViewModelBase context is skipped.
            if (_firstAppeared)
                _firstAppeared = false;
            else
                (BindingContext as ViewModelBase)?.OnResumeAfterNavigationGoBack(null);
            
            base.OnAppearing();
        }
	}
}
