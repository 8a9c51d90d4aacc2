/*
 * Sets up the list templates of the equipment configuration page. After the XAML loads, the
 * constructor fills the template selector defined in the page resources: two templates come from
 * those resources and the others are built in code. It then gives the sub-menu list its item
 * template.
 */
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentConfigurationPage : ContentPage
    {
        public EquipmentConfigurationPage()
        {
            // Must run first, because the Resources lookups and SubMenuList below exist only once
            // the XAML has been loaded.
            InitializeComponent();
            // The rows the pieces build bind the row view models' own properties (Title, Value, SwitchValue...).
            var selector = (EquipmentDataTemplateSelector)Resources["EquipmentDataTemplateSelector"];
            selector.MainTitleTemplate = (DataTemplate)Resources["MainInfo"];
            selector.SecondaryTitleTemplate = (DataTemplate)Resources["SecondaryInfo"];
            // The page itself goes to the cell builders through parentValues or the constructor,
            // so each cell the DataTemplate creates comes from a builder holding this page.
            selector.ParameterTemplate = new DataTemplate(new ParameterCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            selector.SwitchParameterTemplate = CreateSwitchParameterTemplate();
            selector.DisabledParameterTemplate = new DataTemplate(CreateDisabledParameterCell);
            selector.DisabledMultipleValuesTemplate = new DataTemplate(new DisabledMultipleValuesParameterCellTemplate(this).LoadDataTemplate);
            selector.BaesTemplate = NotDisabledParamterCell;
            // The sub-menu list uses its own builder, separate from the selector, and also
            // receives this page.
            SubMenuList.ItemTemplate = new DataTemplate(new SubMenuCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }
    }
}
