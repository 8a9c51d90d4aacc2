/*
 * Builds the row templates for an equipment comparison list in code and assigns them to the
 * template selector declared in the page's resources, so each row gets the template for its kind.
 * On a hardware back press the page notifies its view model before default handling.
 */
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentComparePage : ContentPage
    {
        public EquipmentComparePage()
        {
            // Must run first, because the selector is read from Resources, which is populated from
            // the XAML.
            InitializeComponent();
            InitializeDisabledParameterDataTemplate();
            // The rows the pieces build bind the row view models' own properties (Title, Value, ComparedValue...).
            var selector = (EquipmentDataTemplateSelector)Resources["EquipmentCompareDataTemplateSelector"];
            selector.MainTitleTemplate = CreateMainTitleTemplate();
            selector.SecondaryTitleTemplate = CreateSecondaryTitleTemplate();
            selector.ParameterTemplate = new DataTemplate(CreateParameterCell);
            // The switch row template is given this page as both its root and its only parent
            // value.
            selector.SwitchParameterTemplate = new DataTemplate(new SwitchParameterCellTemplate { parentValues = new object[] { this }, root = this }.LoadDataTemplate);
            selector.DisabledParameterTemplate = DisabledParameterDataTemplate;
            selector.DisabledSwitchParameterTemplate = (DataTemplate)LoadDataTemplate();
            selector.DisabledMultipleValuesTemplate = CreateDisabledMultipleValuesParameterTemplate();
            selector.BaesTemplate = new DataTemplate(new DisabledParameterCellTemplate { root = this }.LoadDataTemplate);
        }
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as NS.Common.Xamarin.Forms.ViewModels.ViewModelBase)?.OnResumeAfterNavigationGoBack(null);
            return base.OnBackButtonPressed();
        }

    }
}
