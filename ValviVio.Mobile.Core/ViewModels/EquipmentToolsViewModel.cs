/*
 * Lists the tools defined in the current product's configuration. When the page is shown, the
 * title becomes the product designation and one ToolsItemViewModel is appended to Tools for each
 * configured tool. Each item gets the same BLE, equipment, navigation and parameter-module
 * services, so it can act on its own.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class EquipmentToolsViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;
        private readonly IBleMessagingService _bleMessagingService;

        private readonly IParameterModuleService _parameterModuleService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="bleMessagingService"></param>
        /// <param name="equipmentConfigurationService"></param>
        /// <param name="parameterModuleService"></param>
        public EquipmentToolsViewModel(INavigationService navigationService, IBleMessagingService bleMessagingService,
            IEquipmentConfigurationService equipmentConfigurationService, IParameterModuleService parameterModuleService)
        {
            _navigationService = navigationService;
            _equipmentConfigurationService = equipmentConfigurationService;
            _bleMessagingService = bleMessagingService;

            _parameterModuleService = parameterModuleService;

            // The collection is created once here. OnNavigatedTo only appends to it and never
            // clears it.
            Tools = new ObservableCollection<ToolsItemViewModel>();
        }

        /// <summary>
        /// Gets or sets the tools
        /// </summary>
        public ObservableCollection<ToolsItemViewModel> Tools { get; set; }

        /// <summary>
        /// on Navigated to
        /// </summary>
        /// <param name="navigationData"></param>
        /// <returns></returns>
        public override async Task OnNavigatedTo(object navigationData)
        {
            Title = await _equipmentConfigurationService.GetProductDesignation();

            // Items are added in the order the configuration holds them. An empty Tools list
            // leaves the collection empty.
            foreach (var tool in _equipmentConfigurationService.ProductSettings.ConfigurationProduct.Tools)
            {
                Tools.Add(new ToolsItemViewModel(tool, _bleMessagingService, _equipmentConfigurationService, _navigationService, _parameterModuleService));
            }
        }
    }
}
