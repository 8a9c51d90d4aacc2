/*
 * Edits an integer parameter as a set of flags. Build decodes the parameter's current value into
 * one toggleable item per entry of the parameter's bitmap dictionary, and taps on the list flip an
 * item's Selected state through SelectedBitmapItemViewModel. Submit adds up the masks of the
 * selected items, writes the total back as a decimal string and closes the modal through the base
 * CloseView. Build has to run before Submit, since both read Parameter.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class BitmapViewModel : DataTypeViewModel
    {
        public BitmapViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService)
            : base(navigationService, equipmentConfigurationService)
        {
            SubmitCmd = new Command(Submit);
            BitmapItemViewModels = new ObservableCollection<BitmapItemViewModel>();
        }

        public Command SubmitCmd { get; set; }
        public ObservableCollection<BitmapItemViewModel> BitmapItemViewModels { get; set; }

        private BitmapItemViewModel _selectedBitmapItemViewModel;

        public BitmapItemViewModel SelectedBitmapItemViewModel
        {
            get
            {
                return _selectedBitmapItemViewModel;
            }

            set
            {
                if (SetProperty(ref _selectedBitmapItemViewModel, value))
                {
                    if (value != null)
                    {
                        _selectedBitmapItemViewModel.Selected = !_selectedBitmapItemViewModel.Selected;
                    }
                }
                // SetProperty reports a change only when the value differs. Clearing the field
                // afterwards, without a change notification, means the next tap on the same item
                // still counts as a change, so the item can be toggled back.
                _selectedBitmapItemViewModel = null;
            }
        }

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            // int.Parse throws on a value that is not an integer, so Build stops before any item
            // is added.
            int byteParameter = int.Parse(parameter.Value);
            ParameterHelper.GetBitmapDictionary(Parameter).ForEach(d =>
            {
                var itemBitmap = new BitmapItemViewModel(d, EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.LanguageItems);
                ParameterHelper.GetBitmapDictionary(Parameter).TryGetValue(d.Key, out int bitmap);
                // An item is selected when every bit of its mask is set in the value. Value 5 with
                // masks 1, 2 and 4 selects 1 and 4, and a mask of 0 always counts as selected.
                itemBitmap.Selected = (byteParameter & bitmap) == bitmap;
                BitmapItemViewModels.Add(itemBitmap);
            });
        }

        private void Submit(object obj)
        {
            var intValue = 0;
            BitmapItemViewModels.ToList().FindAll(d => d.Selected).ForEach(d =>
            {
                if (ParameterHelper.GetBitmapDictionary(Parameter).TryGetValue(d.Key, out int bitmap))
                {
                    // The sum of the masks equals their bitwise OR as long as no two masks share a
                    // bit. Selecting masks 1 and 4 stores "5".
                    intValue += bitmap;
                }
            });
            Parameter.Value = intValue.ToString();
            CloseView(null);
        }
    }
}
