/*
 * XML model rooted at "cp". Each parameter child of its configuration element becomes one
 * CPParameter, which ProductHelper matches by name to fill CP display parameters.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using NS.Common.Xamarin.Forms.Model;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP
{
   [XmlRoot("cp")]
    public class CPConfigurationContainer : ModelBase
    {
        [XmlArray("configuration")]
        [XmlArrayItem("parameter")]
        public List<CPParameter> ConfigurationCPParameters { get; set; }
    }
}
