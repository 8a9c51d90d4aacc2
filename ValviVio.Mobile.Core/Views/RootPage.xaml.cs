/*
 * Root page with a master-detail layout, its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValviVio.Mobile.Services;
using ValviVio.Mobile.Core.ViewModels;


namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        public RootPage()
        {
            // Builds the controls declared in XAML; they are unset until this call returns.
            InitializeComponent(); ;
        }
    }
}
