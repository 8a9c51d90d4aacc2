/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and only built here.
 */
using ValviVio.Mobile.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations.AutomaticCalibrations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutomaticCalibrationPage : ContentPage
	{
		public AutomaticCalibrationPage ()
		{
			// Creates the controls declared in the XAML, so it must run before any of them is
			// used.
			InitializeComponent ();
		}
	}
}
