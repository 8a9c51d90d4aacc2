/*
 * Shared base for the upload services: it holds the four services each protocol needs, sets them
 * once in the constructor and declares the upload steps that each protocol implements. The
 * compliance check works as a template: the base treats macro configurations as compliant and
 * otherwise defers to the protocol-specific check. An empty string means compliant, and any other
 * string is a translated message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;

namespace ValviVio.Mobile.Core.Services.UploadConfigurationServices
{
    /// <summary>
    /// IDisposable lets callers end the protocol session, that is the NFC transaction or the laser,
    /// when the upload is done.
    /// </summary>
    internal abstract class UploadConfigurationServiceBase : IUploadConfigurationService, IDisposable
    {
        protected IEquipmentConfigurationService EquipmentConfigurationService { get; private set; }
        protected IBleMessagingService BleMessagingService { get; private set; }

        protected INfcCommunicationService NfcCommunicationService { get; private set; }
        protected IResourceService ResourceService { get; private set; }

        public UploadConfigurationServiceBase(IEquipmentConfigurationService equipment, IBleMessagingService bleMessagingService, INfcCommunicationService nfcCommunicationService, IResourceService resourceService)
        {
            EquipmentConfigurationService = equipment;
            BleMessagingService = bleMessagingService;
            NfcCommunicationService = nfcCommunicationService;
            ResourceService = resourceService;
        }


        /// <summary>
        /// Exceptions the specific check does not catch itself reach the caller.
        /// </summary>
        public async Task<string> VerifyProductIsCompliant(bool isBulkMode)
        {
            if (EquipmentConfigurationService.IsMacro)
                // No reference for macro
                return string.Empty;
            return await VerifyProductIsCompliant_Specific(isBulkMode);
        }

        /// <summary>
        /// Opens the protocol session; the factory calls it before handing the service out.
        /// </summary>
        public abstract Task StartServiceForUpload();


        public abstract void Dispose();

        public abstract Task SendChangedParameters(List<Parameter> changedParameter, IProgressionWatcher progressionWatcher);
        public abstract Task<bool> VerifyTransferCompleted(List<Parameter> changedParameter, IProgressionWatcher progressionWatcher, Action<Parameter> onParameterChanged);

        protected abstract Task<string> VerifyProductIsCompliant_Specific(bool isBulkMode);


    }
}
