/*
 * NFC product: the shared display, language and command data plus an EEPROM layout.
 */
using NS.Common.Xamarin.Forms.ViewModels;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc
{
    [XmlRoot("nfc")]
    public class NfcProduct : Product
    {
        public Eeprom Eeprom { get; set; }
    }
}
