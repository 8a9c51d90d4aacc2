/*
 * Page that tells its view model when it appears and disappears, calling the view model before the
 * base handler each time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignedIntPage : ContentPage
    {
        public SignedIntPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must already be a SignedIntViewModel; any other type makes the cast
        /// throw, and null causes a NullReferenceException.
        /// </summary>
        protected override void OnAppearing()
        {
            ((SignedIntViewModel) BindingContext).OnPageAppearing();
            base.OnAppearing();
        }

        /// <summary>
        /// Has the same BindingContext requirement as OnAppearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            ((SignedIntViewModel)BindingContext).OnPageDisappearing();
            base.OnDisappearing();
        }
    }
}
