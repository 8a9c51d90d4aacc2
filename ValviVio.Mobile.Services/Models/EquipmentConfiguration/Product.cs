/*
 * Abstract root of a product description parsed from XML: the display tree, the language list and
 * the cmdList tools. Two XmlIgnore members hold data assigned after loading.
 */
using NS.Common.Xamarin.Forms.Model;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    /// <summary>
    /// Parent class
    /// </summary>
    public abstract class Product : ModelBase
    {
        [XmlElement("display")]
        public Display Display { get; set; }

        [XmlArray("language")]
        [XmlArrayItem("item")]
        public List<LanguageItem> LanguageItems { get; set; }

        [XmlArray("cmdList")]
        [XmlArrayItem("cmd")]
        public List<Parameter> Tools { get; set; }

        /// <summary>
        /// XmlSerializer skips this, so it stays null after deserialization until it is assigned.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> ParametersInitValues { get; set; }

        /// <summary>
        /// Also skipped by XmlSerializer and null until set.
        /// </summary>
        [XmlIgnore]
        public List<Parameter> AllParameters { get; set; }

    }
}
