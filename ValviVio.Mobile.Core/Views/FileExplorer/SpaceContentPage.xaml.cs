using ValviVio.Mobile.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    /// <inheritdoc />
    /// <summary>
    /// Represents the page of a space
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpaceContentPage : ContentPage
    {
        /// <inheritdoc />
        /// <summary>
        /// Constructor
        /// </summary>
        public SpaceContentPage()
        {
            // Builds the controls, resources and bindings declared in the XAML; without it the
            // page stays empty.
            InitializeComponent();
        }
    }
}
