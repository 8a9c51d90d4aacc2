/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.FileExplorer;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SharedPage : ContentPage
{
    public SharedPage()
    {
        // Builds the controls declared in XAML, so named elements exist only after this call.
        InitializeComponent();
    }
}
