/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;
namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuildingsPage
    {
        public BuildingsPage()
        {
            // Builds the view tree from the compiled XAML; named elements are unset before this
            // call.
            InitializeComponent();
        }
    }
}
