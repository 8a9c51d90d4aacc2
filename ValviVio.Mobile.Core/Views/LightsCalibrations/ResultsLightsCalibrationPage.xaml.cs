/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
namespace ValviVio.Mobile.Core.Views.LightsCalibrations
{
   using Xamarin.Forms;
   using Xamarin.Forms.Xaml;

   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class ResultsLightsCalibrationPage : ContentPage
   {
      #region Constructors

      public ResultsLightsCalibrationPage()
      {
         // Loads the page's XAML; named controls stay null until this runs.
         this.InitializeComponent();
      }

      #endregion
   }
}
