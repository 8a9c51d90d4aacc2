/*
 * Display-tree leaf used for parameters, commands and identification entries. Only defaultValue
 * and value carry XmlAttribute mappings. The other members hold addressing, read and write codes,
 * ranges and units, mostly as strings.
 */
using System;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class Parameter : ConfigurationObject
    {
        public string Index { get; set; }

        public string ReadCode { get; set; }

        public string TableIndex { get; set; }

        public string ByteOffset { get; set; }

        public string BitOffset { get; set; }

        public string WriteCode { get; set; }

        public string BitWidth { get; set; }

        public string Channel { get; set; }

        public string StartBlocAddress { get; set; }

        public string StartByteAddress { get; set; }

        public string BitIndex { get; set; }

        public string BitLength { get; set; }

        [XmlAttribute("defaultValue")]
        public string DefaultValue { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        public string Unit { get; set; }

        public DataType DataType { get; set; }

        public bool Settable { get; set; }

        /// <summary>
        /// Save and Display default to true, so a parameter is saved and shown unless something
        /// sets them false.
        /// </summary>
        public bool Save { get; set; } = true;

        public bool Display { get; set; } = true;

        public string Dataset { get; set; }

        public string Min { get; set; }

        public string Max { get; set; }

        public string Factor { get; set; }
    }
}
