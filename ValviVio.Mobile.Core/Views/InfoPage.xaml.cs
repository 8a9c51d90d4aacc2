/*
 * Xamarin.Forms content page whose UI comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InfoPage : ContentPage
	{
		public InfoPage()
		{
			// Builds the XAML-declared controls, which are null before this call.
			InitializeComponent();
		}
	}
}
