/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML at build time, so markup
 * errors surface when building.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CarouselView.FormsPlugin.Abstractions;

using NS.Common.Xamarin.Forms.ViewModels;

using ValviVio.Mobile.Core.Views.Converter;
using ValviVio.Mobile.Core.Views.LightsCalibrations.AutomaticCalibrations;

namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CPAutomaticCalibrationPage : ContentPage
    {
        public CPAutomaticCalibrationPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs,
            // so any later constructor code must follow it.
            InitializeComponent();
        }
    }
}
