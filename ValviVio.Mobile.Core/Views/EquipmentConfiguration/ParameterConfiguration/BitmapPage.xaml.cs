/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration {
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class BitmapPage : global::Xamarin.Forms.ContentPage {
        
        public BitmapPage() {
            // Builds the controls declared in XAML; without this call the page shows nothing.
            this.InitializeComponent();
        }
    }
}
