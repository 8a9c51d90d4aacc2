/*
 * Xamarin.Forms page code-behind whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisualisationDaliPage : ContentPage
    {
        public VisualisationDaliPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
