using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels
{
    /// <summary>
    /// A tool of the product: a module tool ("CALIBRATION", "DALI") opens its screen, any other
    /// tool is a command sent to the product, as a command row of the configuration is.
    /// </summary>
    public class ToolsItemViewModel : ViewModelBase
    {
        private readonly Parameter _tool;
        private readonly IBleMessagingService _bleMessagingService;
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;
        private readonly INavigationService _navigationService;
        private readonly IParameterModuleService _parameterModuleService;

        public ToolsItemViewModel(Parameter tool, IBleMessagingService bleMessagingService, IEquipmentConfigurationService equipmentConfigurationService,
            INavigationService navigationService, IParameterModuleService parameterModuleService)
        {
            _tool = tool;
            _bleMessagingService = bleMessagingService;
            _equipmentConfigurationService = equipmentConfigurationService;
            _navigationService = navigationService;
            _parameterModuleService = parameterModuleService;

            ToolName = ConfigurationObjectHelper.GetInternalizationText(tool);
            ToolCmd = new Command(async () => await RunTool());
        }

        public string ToolName { get; }

        public ICommand ToolCmd { get; }

        private async Task RunTool()
        {
            IsBusy = true;
            Type moduleViewModel = _parameterModuleService.GetViewModel(_tool);
            if (moduleViewModel != null)
                await _navigationService.NavigateToAsync(moduleViewModel);
            else
                await _bleMessagingService.SendCommandMessage(_equipmentConfigurationService.ProductSettings.ConfigurationProduct, _tool);
            IsBusy = false;
        }
    }
}
