/*
 * Product read from a "view" XML root, adding the configuration element whose parameter list
 * SetConfiguration searches by name.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using NS.Common.Xamarin.Forms.Model;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo
{
    [XmlRoot("view")]
    public class NitooProduct : Product
    {
        [XmlElement("configuration")]
        public ConfigurationContainer Configuration { get; set; }

    }
}
