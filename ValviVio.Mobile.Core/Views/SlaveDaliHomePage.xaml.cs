/*
 * Xamarin.Forms page whose content is defined entirely by its XAML, with no added logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlaveDaliHomePage : ContentPage
    {
        public SlaveDaliHomePage()
        {
            // Builds the XAML-declared controls, which don't exist before this call.
            InitializeComponent();
        }
    }
}
