/*
 * Lists the parameters that were not uploaded, for a warning modal. The page view model receives a
 * list of Parameter through navigation and wraps each one in a row view model showing its
 * localized name and unit. CloseCmd closes the modal.
 */
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Services;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public class UnuploadParametersViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        public UnuploadParametersViewModel(INavigationService navigationService, IResourceService resourceService)
        {
            // The translated warning heading is upper-cased using the current culture.
            Title = resourceService.GetTranslationFromKey("UploadParametersWarning").ToUpper();
            _navigationService = navigationService;
            CloseCmd = new Command(Close);
            Parameters = new ObservableCollection<UnuploadParameterViewModel>();
        }
        public ObservableCollection<UnuploadParameterViewModel> Parameters { get; set; }
        public Command CloseCmd { get; }
        /// <summary>
        /// navigationData must be a List&lt;Parameter&gt;; any other value makes the as-cast null,
        /// and ForEach then throws. Rows are appended, so navigating to the same instance twice
        /// lists the parameters twice.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            (navigationData as List<Parameter>).ForEach(d =>
            {
                Parameters.Add(new UnuploadParameterViewModel(d));
            });
            return Task.FromResult(true);
        }

        private void Close()
        {
            _navigationService.CloseModal();
        }
    }

    public class UnuploadParameterViewModel : ViewModelBase
    {
        public UnuploadParameterViewModel(Parameter parameter)
        {
            Parameter = parameter;
            // For example, text "Delay" with unit "s" gives "Delay (s)", while a null or empty
            // unit adds nothing.
            ParameterName = ConfigurationObjectHelper.GetInternalizationText(Parameter)  + (string.IsNullOrEmpty(Parameter.Unit) ? string.Empty : " (" + Parameter.Unit + ")");
        }   

        public Parameter Parameter { get; set; }
        public string ParameterName { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
    }
}
