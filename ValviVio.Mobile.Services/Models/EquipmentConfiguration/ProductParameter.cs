/*
 * Base for parameters described by XML attributes: name, data type, default, value set, flags,
 * units, range and factor. All of them are kept as raw strings, so settable, display and saved are
 * not parsed as booleans here.
 */
using System.Xml.Serialization;
using ValviVio.Mobile.Services.Helpers;
using NS.Common.Xamarin.Forms.Model;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public abstract class ProductParameter : ModelBase
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "dataType")]
        public string DataType { get; set; }

        [XmlAttribute(AttributeName = "defaultValue")]
        public string DefaultValue { get; set; }

        [XmlAttribute(AttributeName = "valueSet")]
        public string ValueSet { get; set; }

        [XmlAttribute(AttributeName = "settable")]
        public string Settable { get; set; }

        [XmlAttribute(AttributeName = "display")]
        public string Display { get; set; }

        [XmlAttribute(AttributeName = "saved")]
        public string Saved { get; set; }

        [XmlAttribute(AttributeName = "units")]
        public string Units { get; set; }

        [XmlAttribute(AttributeName = "min")]
        public string Min { get; set; }

        [XmlAttribute(AttributeName = "max")]
        public string Max { get; set; }

        [XmlAttribute(AttributeName = "factor")]
        public string Factor { get; set; }

        /// <summary>
        /// Each concrete subclass must supply this; Cluster answers false.
        /// </summary>
        public abstract bool IsFireAndForget { get; }

    }
}
