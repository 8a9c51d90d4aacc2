/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views {
    /// <summary>
    /// GatewayManagementPage
    /// </summary>
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class GatewayManagementPage : ContentPage {

        public GatewayManagementPage()
        {
            // Must run first, since it creates the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
