using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeSchedulerPage : ContentPage { public TimeSchedulerPage() { InitializeComponent(); } }
}
