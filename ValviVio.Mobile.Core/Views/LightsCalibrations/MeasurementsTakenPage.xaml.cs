/*
 * Xamarin.Forms page whose layout is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasurementsTakenPage : ContentPage
    {
        public MeasurementsTakenPage()
        {
            // Builds the XAML-defined controls; the page is empty until this runs.
            InitializeComponent();
        }
    }
}
