/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.DirectAddressing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectAddressingPage : ContentPage
    {
        public SelectAddressingPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
