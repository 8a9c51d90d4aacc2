/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileNamePopin : ContentView
    {
        public FileNamePopin()
        {
            // Builds the XAML-declared child elements, which are unset until this call.
            InitializeComponent();
        }
    }
}
