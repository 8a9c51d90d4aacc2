/*
 * Xamarin.Forms page whose only logic is building its XAML-compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration.ParameterConfiguration
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class StringPage : ContentPage
  {
    public StringPage()
    {
      // Creates the XAML-declared controls; without it the page stays empty.
      InitializeComponent();
    }
  }
}
