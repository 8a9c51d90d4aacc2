/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewDaliInstallationPage : ContentPage
	{
		public NewDaliInstallationPage()
		{
			// Loads the XAML-defined controls; they are null until this runs.
			InitializeComponent();
		}
	}
}
