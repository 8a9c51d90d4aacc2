/*
 * Code-behind that loads this page's compiled XAML and gives it a translucent dark backdrop.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileExplorerCreatePage : ContentPage
    {
        public FileExplorerCreatePage()
        {
            InitializeComponent();
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
    }
}
