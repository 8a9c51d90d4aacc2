/*
 * A Xamarin.Forms page whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VerificationDaliPage : ContentPage
	{
		public VerificationDaliPage ()
		{
			// Loads the XAML layout; without it the page stays empty.
			InitializeComponent ();
		}
	}
}
