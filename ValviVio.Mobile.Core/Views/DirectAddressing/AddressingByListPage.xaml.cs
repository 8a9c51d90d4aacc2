/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.DirectAddressing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressingByListPage : ContentPage
    {
        public AddressingByListPage()
        {
            // Named XAML elements stay unset until this call.
            InitializeComponent();
        }
    }
}
