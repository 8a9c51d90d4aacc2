/*
 * A Xamarin.Forms page whose content is declared in XAML compiled at build time; the constructor
 * only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.Views.DirectAddressing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadAddressingFilePage : ContentPage
    {
        public LoadAddressingFilePage()
        {
            // Builds the XAML-declared controls, which stay null until this runs.
            InitializeComponent();
        }
    }
}
