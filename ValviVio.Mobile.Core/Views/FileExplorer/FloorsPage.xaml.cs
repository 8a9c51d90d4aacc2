/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; it adds no logic
 * beyond building the page's view tree.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Views.Converter;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.Extensions.DependencyInjection;
using FFImageLoading.Forms;
using ValviVio.Mobile.Core.Views.Behavior;
using ValviVio.Mobile.Core.Views.CustomViews;

namespace ValviVio.Mobile.Core.Views.FileExplorer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FloorsPage : ContentPage
    {
        public FloorsPage()
        {
            // Loads the generated XAML tree and assigns named elements, so any code added here
            // must run after this call.
            InitializeComponent();
        }
    }
}
