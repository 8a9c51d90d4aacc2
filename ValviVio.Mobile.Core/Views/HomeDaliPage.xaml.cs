/*
 * Code-behind for a page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeDaliPage
	{
		public HomeDaliPage()
		{
			// Builds the controls declared in the XAML; named elements are null until it runs.
			InitializeComponent();
		}
	}
}
