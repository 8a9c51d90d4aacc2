/*
 * Base for display nodes read from XML, carrying the name, parent link, condition, type and expert
 * attributes. Four text fields are filled after parsing. SetTraduction looks up the language item
 * whose Name equals this node's Name and copies its resolved text and description into those
 * fields.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Helpers;
using NS.Common.Xamarin.Forms.Model;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    /// <summary>
    /// Parent class
    /// </summary>
    public abstract class ConfigurationObject : ModelBase
    {
        /// <summary>
        /// Set language for each item from languageItems
        /// </summary>
        /// <param name="languageItems"></param>
        public void SetTraduction(List<LanguageItem> languageItems)
        {
            //Set language
            var languageItem = languageItems.Find(li => li.Name.Equals(Name));
            // With no matching item, all four text fields keep their previous values. Find calls
            // Equals on each item's Name, so an item with a null Name throws.
            if (languageItem != null)
            {
                // The French and English fields both receive the same text, resolved by
                // LanguageItem for the current culture with English as fallback.
                FrenchText = languageItem.InternationalizedText;
                EnglishText = languageItem.InternationalizedText;
                EnglishDescription = languageItem.InternationalizedDescription;
                FrenchDescription = languageItem.InternationalizedDescription;
            }
        }

        #region Attribute

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("parent")]
        public string Parent { get; set; }

        [XmlAttribute("ifParentValue")]
        public string IfParentValue { get; set; }

        /// <summary>
        /// Filled by SetTraduction from the matching language item.
        /// </summary>
        public string FrenchText { get; set; }
        public string EnglishText { get; set; }
        public string EnglishDescription { get; set; }
        public string FrenchDescription { get; set; }

        [XmlAttribute("type")]
        public string Type { get; set; }
        [XmlAttribute("expert")]
        public bool Expert { get; set; }

        #endregion
    }
}
