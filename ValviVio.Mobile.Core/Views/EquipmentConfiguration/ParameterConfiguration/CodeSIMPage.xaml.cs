/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeSIMPage : ContentPage
    {
        public CodeSIMPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
