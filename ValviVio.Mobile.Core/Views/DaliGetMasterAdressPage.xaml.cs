/*
 * Code-behind for a Xamarin.Forms page whose layout is loaded from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DaliGetMasterAdressPage : ContentPage
    {
        public DaliGetMasterAdressPage()
        {
            // Builds the controls declared in XAML, so code that uses them must run after this
            // call.
            InitializeComponent();
        }
    }
}
