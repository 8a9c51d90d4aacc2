/*
 * Declares NFC reading and writing through a transaction object. Callers obtain an INfcTransaction
 * from StartNewTransaction and pass it into every reading or sending method. Several requests come
 * in a WithCache and a WithoutCache form, while ClearCache, CountBlocs and UpdateClusterValue take
 * no transaction. GetSerialization and SetContextFromSerialization repeat the signatures of
 * INfcSerialization and exchange a SerializableNfcContext.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using Parameter = ValviVio.Mobile.Services.Models.EquipmentConfiguration.Parameter;

namespace ValviVio.Mobile.Services.Services.Ble {

    public interface INfcCommunicationService {
        void ClearCache();

        int CountBlocs();

        Task<INfcTransaction> StartNewTransaction();

        Task<string> RequestNfcReferenceWithCache(INfcTransaction nfcTransaction);

        Task<string> RequestNfcSoftwareVersion(INfcTransaction nfcTransaction);

        /// <summary>
        /// Addresses a range by starting bloc, starting byte and length, all ints;
        /// progressionWatcher is optional and defaults to null.
        /// </summary>
        Task<NfcReadableContent> RequestClusterValue(INfcTransaction nfcTransaction, int startBlocAddress,
                                                     int startByteAddress, int length,
                                                     IProgressionWatcher progressionWatcher = null);

        void UpdateClusterValue(Parameter parameter);

        /// <summary>
        /// Unlike RequestClusterValue, batchMode and progressionWatcher have no defaults here, so
        /// callers must pass both.
        /// </summary>
        Task SendProductMemory(INfcTransaction nfcTransaction, bool batchMode, IProgressionWatcher progressionWatcher);

        Task<NfcProductIdentification> RequestNfcProductIdentificationWithoutCache(INfcTransaction nfcTransaction);

        Task<NfcProductIdentification> RequestNfcProductIdentificationWithCache(INfcTransaction nfcTransaction);

        SerializableNfcContext GetSerialization();

        void SetContextFromSerialization(SerializableNfcContext context);

        Task ReadFromEepromWithCache(INfcTransaction nfcTransaction, IProgressionWatcher progressionWatcher);

        Task<string> RequestUIIDNFC(INfcTransaction nfcTransaction);
    }

}
