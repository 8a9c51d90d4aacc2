using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{
    /// <summary>
    /// Launch DALI lighting addressing page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LaunchingLightingAddressingPage : Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Launch DALI lighting addressing page c-tor
        /// </summary>
        public LaunchingLightingAddressingPage()
        {
            // Loads the compiled XAML; every control and binding on this page exists only after
            // this call.
            InitializeComponent();
        }
    }
}
