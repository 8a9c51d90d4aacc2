/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileExplorerPage : ContentPage
    {
        public FileExplorerPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
