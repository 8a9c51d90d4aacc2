/*
 * Code-behind for a XAML-compiled content page whose constructor only loads the page's markup.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Views.Behavior;
using ValviVio.Mobile.Core.Views.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpacesPage : ContentPage
	{
		public SpacesPage ()
		{
			// Builds the controls declared in XAML, so named elements are null until this call
			// returns.
			InitializeComponent ();
		}
	}
}
