/*
 * Xamarin.Forms page whose whole content comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FoundDaliDevicePage : ContentPage
    {
        public FoundDaliDevicePage()
        {
            // Loads the XAML-defined elements before any are used.
            InitializeComponent();
        }
    }
}
