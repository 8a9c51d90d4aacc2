/*
 * Represents one choice of a list-type parameter. It keeps the entry's integer as a string Value,
 * shows a translated name and a check glyph, and exposes a Selected flag for the list to bind.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class DictionaryItemViewModel : ViewModelBase
    {
        private bool _selected;
        public DictionaryItemViewModel(KeyValuePair<string, int> entry, List<LanguageItem> languageItems)
        {
            Value = entry.Value.ToString();
            // When no language item has the entry's key as its name, the raw key is shown as the
            // choice name.
            var languageItem = languageItems.Find(d => d.Name.Equals(entry.Key));
            ChoiceName = languageItem != null ? languageItem.InternationalizedText : entry.Key;
            CheckPic = FormattedText.ImageWithText(16, '\uEA10', "icomoon", 20, string.Empty);
            Selected = false;
        }
        public string ChoiceName { get; set; }
        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                _selected = value;
                // Raises the change on every assignment, even when the value has not changed.
                OnPropertyChanged("Selected");
            }
        }
        public FormattedString CheckPic { get; set; }
        public string Value { get; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
    }
}
