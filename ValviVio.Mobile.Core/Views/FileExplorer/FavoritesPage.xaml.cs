/*
 * Code-behind for a XAML-compiled page that only loads its markup-defined layout.
 */
using ValviVio.Mobile.Core.ViewModels.FileExplorer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesPage : ContentPage
    {
        public FavoritesPage()
        {
            // Builds the controls declared in XAML; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
