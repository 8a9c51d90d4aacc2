using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentConfigurationPage : ContentPage
    {
        #region Constructors

        /// <summary>
        /// Code-behind only builds the XAML tree; the view model is attached by
        /// ViewModelLocator.AutoWireViewModel.
        /// </summary>
        public EquipmentConfigurationPage()
        {
            InitializeComponent();
        }
        #endregion
    }
}
