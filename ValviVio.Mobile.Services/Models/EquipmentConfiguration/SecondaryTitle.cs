/*
 * A title2 node under a title1, holding its own param, cmd and paramIdentif lists, each of
 * Parameter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class SecondaryTitle : ConfigurationObject
    {
        /// <summary>
        /// The lists start empty, so Display.SetTraduction can walk Parameters and Commands for
        /// each secondary title.
        /// </summary>
        public SecondaryTitle() : base()
        {
            Parameters = new List<Parameter>();
            Commands = new List<Parameter>();
            Identifications = new List<Parameter>();
        }

        [XmlElement("param")]
        public List<Parameter> Parameters { get; set; }

        [XmlElement("cmd")]
        public List<Parameter> Commands { get; set; }

        [XmlElement("paramIdentif")]
        public List<Parameter> Identifications { get; set; }
    }
}
