/*
 * One translatable entry, keyed by its value attribute and holding per-language text elements. The
 * two read-only properties pick the text or the help for the current culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class LanguageItem
    {
        [XmlAttribute("value")]
        public string Name { get; set; }

        [XmlElement(ElementName = "text")]
        public List<Text> Text { get; set; }

        public string InternationalizedText
        {
            get
            {
                // Matches the two-letter ISO code of CultureInfo.CurrentCulture, for example fr
                // for fr-FR. A missing entry and an empty Value both fall back to the en entry.
                var textValue = Text.Find(x => x.Language.Equals(CultureInfo.CurrentCulture.TwoLetterISOLanguageName))?.Value;
                //Take english language if not find in selected language setting
                if (string.IsNullOrEmpty(textValue))
                {
                    // Returns null when there is no en entry either.
                    textValue = Text.Find(x => x.Language.Equals("en"))?.Value;
                }
                return textValue;
            }
        }

        public string InternationalizedDescription
        {
            get
            {
                // Same lookup, but through the help child. A text without help counts as missing
                // and also falls back to en.
                var textValue = Text.Find(x => x.Language.Equals(CultureInfo.CurrentCulture.TwoLetterISOLanguageName))?.Help?.Value;
                //Take english language if not find in selected language setting
                if (string.IsNullOrEmpty(textValue))
                {
                    textValue = Text.Find(x => x.Language.Equals("en"))?.Help?.Value;
                }
                return textValue;
            }
        }
    }
}
