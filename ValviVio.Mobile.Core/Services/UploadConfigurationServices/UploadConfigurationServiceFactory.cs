/*
 * Builds the upload service that matches the product's application key and starts its session
 * before returning it, so callers receive a service ready to send parameters. It keeps the shared
 * services given to its constructor and passes them to each new service. The time scheduler goes
 * only to the Nitoo service, and the bulk flag only to the NFC service.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.TimeScheduler;

namespace ValviVio.Mobile.Core.Services.UploadConfigurationServices
{
    public class UploadConfigurationServiceFactory : IUploadConfigurationServiceFactory
    {
        private IEquipmentConfigurationService _equipmentConfigurationService;
        private IBleMessagingService _bleMessagingService;
        private INfcCommunicationService _nfcCommunicationService;
        private IResourceService _resourceService;
        private readonly ITimeSchedulerService _timeSchedulerService;

        public UploadConfigurationServiceFactory(IEquipmentConfigurationService equipment, IBleMessagingService bleMessagingService, INfcCommunicationService nfcCommunicationService, IResourceService resourceService, ITimeSchedulerService timeSchedulerService)
        {
            _equipmentConfigurationService = equipment;
            _bleMessagingService = bleMessagingService;
            _nfcCommunicationService = nfcCommunicationService;
            _resourceService = resourceService;
            _timeSchedulerService = timeSchedulerService;
        }

        /// <summary>
        /// Each call creates and starts a new service, so each one must be disposed to close its
        /// NFC transaction or switch its laser off.
        /// </summary>
        public async Task<IUploadConfigurationService> Make(ApplicationKey applicationKey, bool isBulkUploadMode)
        {
            UploadConfigurationServiceBase service;

            switch (applicationKey)
            {
                case ApplicationKey.IrCP:
                    // ValvivioF needs neither the time scheduler nor the bulk flag.
                    service =  new CPUploadConfigurationService(_equipmentConfigurationService, _bleMessagingService, _nfcCommunicationService, _resourceService);
                    break;
                case ApplicationKey.IrNitoo:
                    service = new NitooUploadConfigurationService(_equipmentConfigurationService, _bleMessagingService, _nfcCommunicationService, _resourceService, _timeSchedulerService);
                    break;
                case ApplicationKey.Nfc:
                    service = new NfcUploadConfigurationService(_equipmentConfigurationService, _bleMessagingService, _nfcCommunicationService, _resourceService, isBulkUploadMode);
                    break;
                default:
                    // Any other application key throws before a service is created or started.
                    throw new NotImplementedException("Ce type de protocole produit n'est pas défini.");
            }

            // An exception from starting, for example when the NFC transaction cannot be opened,
            // reaches the caller, and no service is returned.
            await service.StartServiceForUpload();
            return service;
        }

    }
}
