/*
 * Builds the equipment compare page from its compiled XAML, then logs the requested heights of its
 * two detail grids.
 */
using ValviVio.Mobile.Core.Models;
using ValviVio.Mobile.Core.ViewModel;
using ValviVio.Mobile.Core.ViewModel.EquipmentConfig;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\EquipmentConfiguration\\EquipmentComparePage.xaml")]
    public partial class EquipmentComparePage : ContentPage
    {
        public EquipmentComparePage()
        {
			InitializeComponent();        
			// The grid fields are set by InitializeComponent, so these reads must come after it.
			System.Diagnostics.Debug.WriteLine(EquipmentDetailGrid.HeightRequest);
			System.Diagnostics.Debug.WriteLine(OutputEquipmentDetailGrid.HeightRequest);
        }
    }
}
