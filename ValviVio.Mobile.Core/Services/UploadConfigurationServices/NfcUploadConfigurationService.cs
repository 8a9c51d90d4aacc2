/*
 * Uploads changed configuration parameters to a product over NFC within one transaction opened at
 * start. Changed values are first written into the locally held clusters, then the whole product
 * memory is sent. Verification clears the cache, reads each changed parameter back from the device
 * and hands the bytes to the equipment configuration service. Compliance compares the product UIID
 * in single mode, or the product identification in bulk mode. The transaction opened by
 * StartServiceForUpload is used by every other method and released in Dispose, so
 * StartServiceForUpload must run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services.TimeScheduler;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;

namespace ValviVio.Mobile.Core.Services.UploadConfigurationServices
{
    internal class NfcUploadConfigurationService : UploadConfigurationServiceBase, IUploadConfigurationService
    {
        /// <summary>
        /// Passed to SendProductMemory to pick bulk sending; the compliance check uses its own
        /// isBulkMode argument instead.
        /// </summary>
        private readonly bool _isBulkUploadMode;
        /// <summary>
        /// Null until StartServiceForUpload completes; every later call uses it and Dispose
        /// releases it.
        /// </summary>
        private INfcTransaction _nfcUploadTransaction;
        public NfcUploadConfigurationService(IEquipmentConfigurationService equipment, IBleMessagingService bleMessagingService, INfcCommunicationService nfcCommunicationService, IResourceService resourceService, bool isBulkUploadMode) : base(equipment, bleMessagingService, nfcCommunicationService, resourceService)
        {
            _isBulkUploadMode = isBulkUploadMode;
        }

        public override async Task StartServiceForUpload()
        {
            _nfcUploadTransaction = await NfcCommunicationService.StartNewTransaction();
        }

        public override async Task SendChangedParameters(List<Parameter> changedParameters, IProgressionWatcher progressionWatcher)
        {
            // Affect new value in the parameter
            foreach (Parameter param in changedParameters)
            {
                // Only the local cluster values change here; nothing reaches the product until
                // SendProductMemory below.
                NfcCommunicationService.UpdateClusterValue(param);
            }
            // A failed send is passed on to the caller, since the read-back in
            // VerifyTransferCompleted does not compare values with the sent ones.
            await NfcCommunicationService.SendProductMemory(_nfcUploadTransaction, _isBulkUploadMode, progressionWatcher);
        }

        public override async Task<bool> VerifyTransferCompleted(List<Parameter> changedParameter, IProgressionWatcher progressionWatcher, Action<Parameter> onParameterChanged)
        {
            bool encounteredError = false;
            // One progress step per memory block plus one per changed parameter, e.g. 10 blocks
            // and 3 parameters give a total of 13.
            int progressionSize = NfcCommunicationService.CountBlocs() + changedParameter.Count;
            // Allows up to five attempts; a failed pass re-reads every changed parameter from the
            // first one, so onParameterChanged can fire more than once for the same parameter.
            int retry = 0;
            do
            {
                encounteredError = false;
                progressionWatcher?.Setup(progressionSize);
                // Cleared on each attempt so the reads come from the device itself.
                NfcCommunicationService.ClearCache();
                try
                {
                    // We verify only the changed values
                    foreach (Parameter param in changedParameter)
                    {
                        // The bit length is rounded up to whole bytes, so a 12-bit value
                        // reads 2 bytes and a length under 8 bits reads 1.
                        IReadableByteContent content = await NfcCommunicationService.RequestClusterValue(_nfcUploadTransaction, Convert.ToInt16(param.StartBlocAddress), Convert.ToInt16(param.StartByteAddress), (Convert.ToInt16(param.BitLength) + 7) / 8, progressionWatcher);
                        // The read bytes go to the configuration service together with the name,
                        // data type, bit index and bit length needed to decode them.
                        EquipmentConfigurationService.TryReadAndAffectValue(new ClusterParameter()
                        {
                            DataType = param.DataType.ToString(),
                            Name = param.Name,
                            BitIndex = param.BitIndex,
                            Length = param.BitLength
                        }, content);
                        progressionWatcher?.OneStepCompleted();
                        onParameterChanged.Invoke(param);
                    }
                }
                catch (Exception)
                {
                    // Any exception ends this pass and starts another one while attempts remain.
                    encounteredError = true;
                }
                retry++;
            }
            while (encounteredError && retry < 5);

            // True only when all five attempts failed.
            return encounteredError;
        }

        protected override async Task<string> VerifyProductIsCompliant_Specific(bool isBulkMode)
        {
            // In single mode an exception from the UIID request reaches the caller; in bulk mode a
            // failed request becomes the unreachable-product message.
            if (!isBulkMode)
            {
                string nfcprod = await NfcCommunicationService.RequestUIIDNFC(_nfcUploadTransaction);
                // An empty string means compliant; any other return value is a translated message
                // for the user.
                if (nfcprod.Equals(EquipmentConfigurationService.CurrentNFCProductUiid))
                    return string.Empty;
                return ResourceService.GetTranslationFromKey("ProductIdIsNotTheSame");
            }
            else
            {
                NfcProductIdentification prod;
                try
                {
                    // Read without the cache, so the identification comes from the device in
                    // range.
                    prod = await NfcCommunicationService.RequestNfcProductIdentificationWithoutCache(_nfcUploadTransaction);
                }
                catch (Exception)
                {
                    return ResourceService.GetTranslationFromKey("UnreachableProduct");
                }
                return EquipmentConfigurationService.IsNfcProductCompliant(prod) ? string.Empty : ResourceService.GetTranslationFromKey("NotCompliantReferenceError");
            }
        }

        public override void Dispose()
        {
            // Requires StartServiceForUpload to have run, because the transaction is null before
            // that.
            _nfcUploadTransaction.Dispose();
        }
    }
}
