using System;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Core.MultilingualResources;

namespace ValviVio.Mobile.Core.Helpers
{
    /// <summary>
    /// Picks a configuration object's text by the current app language.
    /// </summary>
    public static class ConfigurationObjectHelper
    {
        /// <summary>
        /// Retourne le texte de l'objet en fonction de la langue choisie
        /// </summary>
        public static string GetInternalizationText(this ConfigurationObject parameter)
            => AppResources.Language.Equals("English") ? parameter.EnglishText : parameter.FrenchText;

        /// <summary>
        /// Retourne la description de l'objet en fonction de la langue choisie
        /// </summary>
        public static string GetInternalizationDescription(this ConfigurationObject parameter)
            => AppResources.Language.Equals("English") ? parameter.EnglishDescription : parameter.FrenchDescription;
    }
}
