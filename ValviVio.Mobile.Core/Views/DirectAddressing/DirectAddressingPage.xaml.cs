/*
 * Xamarin.Forms page whose content is declared in its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.DirectAddressing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectAddressingPage : ContentPage
    {
        public DirectAddressingPage()
        {
            // Builds the XAML-declared controls; without this call the page stays empty.
            InitializeComponent();
        }
    }
}
