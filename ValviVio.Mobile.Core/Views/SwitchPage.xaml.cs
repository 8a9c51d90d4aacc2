/*
 * Compiled XAML page that runs its view model's switch navigation each time it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValviVio.Mobile.Core.ViewModels;

namespace ValviVio.Mobile.Core.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchPage : ContentPage {

        public SwitchPage() {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must already hold a SwitchViewModel, or the cast throws.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();
            ((SwitchViewModel)BindingContext).SwitchNavigation();
        }
    }

}
