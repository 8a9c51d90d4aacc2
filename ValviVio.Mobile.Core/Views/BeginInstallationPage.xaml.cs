/*
 * Xamarin.Forms page whose hardware back press first notifies its view model, when that is a
 * ViewModelBase, then falls through to default back handling.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeginInstallationPage : ContentPage
    {
        public BeginInstallationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any other binding context makes the cast null, so the notification is skipped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as NS.Common.Xamarin.Forms.ViewModels.ViewModelBase)
                ?.OnResumeAfterNavigationGoBack(null);
            return base.OnBackButtonPressed();
        }
    }
}
