/*
 * Page with build-time compiled XAML whose constructor only builds its markup-defined content.
 */
namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalibrationDeviceFoundPage
    {
        public CalibrationDeviceFoundPage()
        {
            // Builds the XAML-declared elements; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
