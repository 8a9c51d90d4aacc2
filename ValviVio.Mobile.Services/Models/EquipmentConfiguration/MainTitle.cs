/*
 * A title1 node of the display tree. It holds its title2 children and its own param, cmd and
 * paramIdentif elements, all three mapped to Parameter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class MainTitle : ConfigurationObject
    {
        /// <summary>
        /// The lists start empty, so Display.SetTraduction can iterate them when the XML has none
        /// of these elements.
        /// </summary>
        public MainTitle() : base()
        {
            SecondaryTitles = new List<SecondaryTitle>();
            Parameters = new List<Parameter>();
            Commands = new List<Parameter>();
            Identifications = new List<Parameter>();
        }

        [XmlElement("title2")]
        public List<SecondaryTitle> SecondaryTitles { get; set; }

        [XmlElement("param")]
        public List<Parameter> Parameters { get; set; }

        [XmlElement("cmd")]
        public List<Parameter> Commands { get; set; }

        [XmlElement("paramIdentif")]
        public List<Parameter> Identifications { get; set; }
    }
}
