/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views
{

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DaliSetMasterAdressPage : ContentPage
  {
    public DaliSetMasterAdressPage ()
    {
      // Builds the XAML-declared controls, so they exist only after this call.
      InitializeComponent ();
    }
  }
}
