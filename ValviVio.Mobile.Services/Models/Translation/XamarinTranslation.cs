using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.Translation
{
    /// <summary>
    /// Root element "application" holding one "language" list of "item" entries.
    /// </summary>
    [XmlRoot(ElementName = "application")]
    public class Application
    {
        [XmlArray("language")]
        [XmlArrayItem("item")]
        public List<Item> Items { get; set; }
    }

    public class Item
    {
       
        /// <summary>
        /// Key comes from the item's "value" attribute.
        /// </summary>
        [XmlAttribute(AttributeName = "value")]
        public string Key { get; set; }

        [XmlElement(ElementName = "messageType")]
        public MessageType MessageType { get; set; }

        [XmlElement(ElementName = "idMessage")]
        public IdMessage IdMessage { get; set; }

        [XmlElement(ElementName = "comment")]
        public Comment Comment { get; set; }

        /// <summary>
        /// One Text element per language, told apart by its "language" attribute.
        /// </summary>
        [XmlElement(ElementName = "Text")]
        public List<Text> Text { get; set; }
    }

    public class Comment
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class IdMessage
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
    }

    public class MessageType
    {
        /// <summary>
        /// Key comes from the "type" attribute.
        /// </summary>
        [XmlAttribute(AttributeName = "type")]
        public string Key { get; set; }
    }

    public class Text
    {
        [XmlAttribute("language")]
        public string Language { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
