/*
 * XML model rooted at "nitoo". Each parameter child of its configuration element becomes a
 * NitooParameter, which ProductHelper looks up by name to fill display parameters.
 */
using NS.Common.Xamarin.Forms.Model;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo
{
    [XmlRoot("nitoo")]
    public class ConfigurationContainer : ModelBase
    {
        [XmlArray("configuration")]
        [XmlArrayItem("parameter")]
        public List<NitooParameter> ConfigurationClusterParameters { get; set; }
    }
}
