/*
 * Code-behind for a compiled-XAML Xamarin.Forms page whose constructor just loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable once CheckNamespace
namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SitesPage : ContentPage
	{
		public SitesPage ()
		{
			// Builds the controls from the XAML; named elements stay unset until this runs.
			InitializeComponent ();
		}
	}
}
