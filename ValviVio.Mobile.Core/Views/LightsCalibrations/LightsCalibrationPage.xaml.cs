/*
 * Code-behind for a Xamarin.Forms content page whose XAML layout is compiled at build time.
 */
namespace ValviVio.Mobile.Core.Views.LightsCalibrations {
    using Xamarin.Forms;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LightsCalibrationPage : ContentPage {
        
        public LightsCalibrationPage() {
            // Builds the XAML-declared elements, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
