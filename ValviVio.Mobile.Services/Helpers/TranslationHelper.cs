/*
 * Looks up a translation by key. It takes the first Item with that Key, then that item's first
 * Text whose Language appears inside the current culture name, so "fr" matches "fr-FR". A missing
 * key or language gives an empty string.
 */
using ValviVio.Mobile.Services.Models.Translation;
using System.Globalization;

namespace ValviVio.Mobile.Services.Helpers
{
    public static class TranslationHelper
    {
        public static string GetTranslation(this Application application, string key)
        {
            string translation = string.Empty;

            Item item = application.Items.Find(d => d.Key.Equals(key));
            if (item != null)
            {
                Text text = item.Text.Find(d => CultureInfo.CurrentCulture.ToString().Contains(d.Language));

                if (text != null)
                {
                    translation = text.Value;
                }
            }

            return translation;
        }
    }
}
