/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CPManualCalibrationPage : ContentPage
    {
        public CPManualCalibrationPage()
        {
            // Builds the XAML-defined controls; they are null until this runs.
            InitializeComponent ();
        }
    }
}
