/*
 * Header row for a main title in the configuration list, holding the title model and its display
 * text; navigation and selection finish at once without doing anything.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Core.Helpers;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public class MainTitleViewModel : ConfigurationItemViewModel
    {
        public MainTitleViewModel(MainTitle mainTitle)
        {
            ParameterName = mainTitle.Name;
            MainTitle = mainTitle;
            // The display text is computed once here, so a later assignment to MainTitle does not
            // refresh Title.
            Title = ConfigurationObjectHelper.GetInternalizationText(MainTitle);
        }

        public MainTitle MainTitle { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        public override Task OnSelected()
        {
            return Task.FromResult(true);
        }
    }
}
