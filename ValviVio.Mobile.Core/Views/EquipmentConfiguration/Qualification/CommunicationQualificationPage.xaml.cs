/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.Qualification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunicationQualificationPage : ContentPage
    {
        public CommunicationQualificationPage()
        {
            // Builds the elements declared in XAML, which stay unset until this call runs.
            InitializeComponent();
        }
    }
}
