/*
 * Code-behind for a Xamarin.Forms page whose content is declared in XAML.
 */
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations.ManualCalibrations
{
    public partial class ManualCalibrationPage : ContentPage
    {        
        public ManualCalibrationPage()
        {
            // Loads the XAML layout; named controls stay null until this call.
            InitializeComponent();
        }
    }
}
