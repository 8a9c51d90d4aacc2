/*
 * Code-behind for a XAML-compiled Xamarin.Forms page; construction just loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.Bootloader
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BootloaderPage
    {
        public BootloaderPage()
        {
            // Builds the controls declared in the XAML; they are unavailable before this runs.
            InitializeComponent();
        }
    }
}
