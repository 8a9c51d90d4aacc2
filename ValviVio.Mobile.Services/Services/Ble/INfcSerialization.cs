/*
 * Declares saving and restoring an NFC context: GetSerialization produces a SerializableNfcContext
 * and SetContextFromSerialization takes one back.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;

namespace ValviVio.Mobile.Services.Services.Ble
{
    public interface INfcSerialization
    {
        SerializableNfcContext GetSerialization();

        void SetContextFromSerialization(SerializableNfcContext context);
    }
}
