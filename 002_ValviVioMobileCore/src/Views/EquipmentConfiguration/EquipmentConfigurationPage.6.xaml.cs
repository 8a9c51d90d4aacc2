using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class EquipmentConfigurationPage : ContentPage
        {
                public EquipmentConfigurationPage()
                {
                    // Loads the compiled XAML, which creates the DisabledSwitchParameterTemplate
                    // resource.
                    InitializeComponent();
                }
        }
}
