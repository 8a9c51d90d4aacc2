/*
 * Builds a query URL from product parameters when constructed, then takes a JSON description of a
 * commissioning device and exposes its fields for a popup. The constructor reads named entries
 * from the service's applicative configuration parameters. ParseString strips and URL-encodes each
 * one, and they are appended to the base URL held in the ID_ELIOT parameter. ParseJavascript fills
 * _device and the bound properties and shows the popup. HidePopinCommand then hands that same
 * _device to the current EquipmentConfigurationViewModel, closes the modal and hides the popup, so
 * a parse must succeed first for a non-null device to be passed on.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models.Baes;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class BaesViewModel : DataTypeViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IEquipmentConfigurationService _equipmentService;
        private string _url;
        private string _id;
        private bool _isPopinVisible;
        private string _deviceId;
        private string _primaryKey;
        private string _secondaryKey;
        private string _hostName;
        private string _plantId;
        private Command _hidePopinCommand;
        private CommissioningDevice _device;
        private string _deviceName;
        private bool _baesVisible;

        public BaesViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService) : base(navigationService, equipmentConfigurationService)
        {
            _navigationService = navigationService;
            _equipmentService = equipmentConfigurationService;
            var parameters = EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.AllParameters;

            // Find returns null when no parameter has the given name, and reading Value then
            // throws, so every name looked up here must exist for construction to succeed.
            var serialnumber = ParseString(parameters.Find(d => d.Name.Equals("ID_PRODUCT_SERIAL_NUMBER")).Value);
            string id = ParseString(parameters.Find(d => d.Name.Equals("ID_HARDWARE_ID")).Value);
            string name = ParseString(parameters.Find(d => d.Name.Equals("ID_TELECO_NAME")).Value);
            string version = ParseString(parameters.Find(d => d.Name.Equals("ID_HARDWARE_VERSION")).Value);
            string firmware = ParseString(parameters.Find(d => d.Name.Equals("ID_FIRMWARE_VERSION")).Value);
            // The base URL is taken raw and not passed through ParseString, so it is neither cut
            // at a NUL nor URL-encoded.
            string url = parameters.Find(d => d.Name.Equals("ID_ELIOT")).Value;
            var reference = _equipmentService.CurrentProductReference;
            string mac = ParseString(parameters.Find(d => d.Name.Equals("ID_MAC_ADDRESS")).Value);
            
            ScanPic = FormattedText.ImageWithText(100, '\uE91C', "calberixV1", 0);
            // Values are already encoded, so a name such as "A B" appears as "A+B"; reference is
            // inserted as the service returns it.
            Url = $"{url}?serialNumber={serialnumber}&name={name}&hardwareId={id}&hardwareVersion={version}&firmwareVersion={firmware}&reference={reference}&macAddress={mac}";

        }

       
        #region Properties

        public string Id { get => _id; set => SetProperty(ref _id, value); }

        public bool BaesVisible { get => _baesVisible; set => SetProperty(ref _baesVisible, value); }
        
        public string Url { get => _url; set => SetProperty(ref _url, value); }

        public bool IsPopinVisible { get => _isPopinVisible; set => SetProperty(ref _isPopinVisible, value); }

        public string DeviceId { get => _deviceId; set => SetProperty(ref _deviceId, value); }

        public string PrimaryKey { get => _primaryKey; set => SetProperty(ref _primaryKey, value); }

        public string SecondaryKey { get => _secondaryKey; set => SetProperty(ref _secondaryKey, value); }

        public string HostName { get => _hostName; set => SetProperty(ref _hostName, value); }

        public string PlantId { get => _plantId; set => SetProperty(ref _plantId, value); }

        public string DeviceName { get => _deviceName; set => SetProperty(ref _deviceName, value); }
        
        public FormattedString ScanPic { get; set; }


        public Command HidePopinCommand
        {
            get => _hidePopinCommand ?? (_hidePopinCommand = new Command(HidePopin));
        }

        #endregion

        #region Overrides
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        #endregion


        /// <summary>
        /// Deserializes data into _device. A JSON null leaves _device null and returns before the
        /// popup opens. Any exception, such as one from malformed JSON, is swallowed and leaves the
        /// properties as they were.
        /// </summary>
        public void ParseJavascript(string data)
        {
            try
            {
                _device = Newtonsoft.Json.JsonConvert.DeserializeObject<CommissioningDevice>(data);
                if (_device == null)
                {
                    return;
                }

                IsPopinVisible = true;
                DeviceId = _device.DeviceId;
                PrimaryKey = _device.PrimaryKey;
                SecondaryKey = _device.SecondaryKey;
                HostName = _device.HostName;
                PlantId = _device.PlantId;
                DeviceName = _device.DeviceName;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Uses an as-cast, so the current view model must be an EquipmentConfigurationViewModel;
        /// it receives _device before the modal is closed and the popup hidden.
        /// </summary>
        private void HidePopin(object obj)
        {
            (_navigationService.GetCurrentViewModel() as EquipmentConfigurationViewModel).RefreshByComissionning(_device);
            _navigationService.CloseModal();
            IsPopinVisible = false;
        }

        /// <summary>
        /// If the first NUL is past index 1, keeps the text before it; otherwise trims NULs from
        /// both ends, then URL-encodes. For example "ABC\0\0x" gives "ABC", while "\0ABC\0" (NUL at
        /// 0) gives "ABC" through Trim.
        /// </summary>
        private string ParseString(string paramValue)
        {
            var indexOfZero = paramValue.IndexOf('\0');
            if (indexOfZero > 1)
            {
                return System.Web.HttpUtility.UrlEncode(paramValue.Substring(0, indexOfZero));
            }
            else
            {
                return System.Web.HttpUtility.UrlEncode(paramValue.Trim('\0'));
            }
        }
    }
}
