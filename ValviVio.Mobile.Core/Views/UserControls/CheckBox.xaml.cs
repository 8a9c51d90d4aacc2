/*
 * Code-behind for a compiled XAML content view; the constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.UserControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBox : ContentView {
        public CheckBox() {
            InitializeComponent();
        }
    }
}
