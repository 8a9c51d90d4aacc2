/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PercentagePage : ContentPage
    {
		public PercentagePage ()
		{
			// Builds the controls declared in XAML; named elements are null before this call.
			InitializeComponent ();
		}
    }
}
