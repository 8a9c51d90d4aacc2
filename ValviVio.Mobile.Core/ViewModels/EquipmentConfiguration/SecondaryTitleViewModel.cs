/*
 * Presents a non-editable section heading in the configuration list, titled with the localized
 * text of a SecondaryTitle, whose help icon shows the localized description when one exists.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Dialog;
using ValviVio.Mobile.Core.MultilingualResources;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public class SecondaryTitleViewModel : ConfigurationItemViewModel
    {
        private readonly IDialogService _dialogService;

        public SecondaryTitleViewModel(SecondaryTitle secondaryTitle, IDialogService dialogService)
        {
            _dialogService = dialogService;
            ParameterName = secondaryTitle.Name;
            SecondaryTitle = secondaryTitle;
            Title = ConfigurationObjectHelper.GetInternalizationText(SecondaryTitle);

            HaveDescription = !string.IsNullOrEmpty(ConfigurationObjectHelper.GetInternalizationDescription(secondaryTitle));
            HelpIcon = FormattedText.ImageWithText(15, '\ue929', "calberixV1");
            InfoCmd = new Command(ShowInfo);
        }

        public SecondaryTitle SecondaryTitle { get; set; }
        public override Task OnNavigatedTo(object navigationData) =>
            Task.FromResult(true);

        /// <summary>
        /// Selecting a heading does nothing; the returned task is already complete.
        /// </summary>
        public override Task OnSelected() =>
            Task.FromResult(true);

        /// <summary>
        /// Shows the description with the static AppResources.Ok label; the message task is not
        /// awaited, and nothing happens when there is no description.
        /// </summary>
        private void ShowInfo(object obj)
        {
            if (HaveDescription)
            {
                _dialogService.ShowMessageAsync(ConfigurationObjectHelper.GetInternalizationText(SecondaryTitle),
                    ConfigurationObjectHelper.GetInternalizationDescription(SecondaryTitle), AppResources.Ok);
            }
        }
    }
}
