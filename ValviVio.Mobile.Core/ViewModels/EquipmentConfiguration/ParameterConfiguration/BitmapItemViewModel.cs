/*
 * Represents one selectable choice built from a key and integer pair, with a localized label and a
 * check glyph. The label is the InternationalizedText of the language item whose Name equals the
 * key; Selected starts false and is changed by whatever binds to it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class BitmapItemViewModel : ViewModelBase
    {
        private bool _selected;

        public BitmapItemViewModel(KeyValuePair<string, int> entry, List<LanguageItem> languageItems)
        {
            this.Key = entry.Key;
            this.Value = entry.Value.ToString();
            // Find yields null if no language item has this key as its name, and the next line
            // then throws.
            var currentLanguage = languageItems.Find(d => d.Name.Equals(entry.Key));
            this.ChoiceName = currentLanguage.InternationalizedText;
            this.CheckPic = FormattedText.ImageWithText(16, '\uEA10', "icomoon",20);
            this.Selected = false;
        }
       
        public string ChoiceName { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                // Notifies on every assignment, even when the value does not change.
                OnPropertyChanged("Selected");
            }
        }
        public Xamarin.Forms.FormattedString CheckPic { get; set; }

        #region Overrides
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        public string Value { get; }
        public string Key { get; }
        #endregion
    }
}
