using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public partial class EquipmentConfigurationPage : ContentPage
    {
    }
}
