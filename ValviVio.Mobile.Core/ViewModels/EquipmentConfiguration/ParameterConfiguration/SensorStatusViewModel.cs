/*
 * Shows a packed sensor status without editing it. Build splits the parameter's integer into a dim
 * level and a flag byte, and lists one item per bitmap entry with its flag state. DimDisplay turns
 * the level into text. There is no submit, and CloseView is overridden to close the modal without
 * asking the configuration view to refresh.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;
using static ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper.ParameterHelper;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class SensorStatusViewModel : DataTypeViewModel
    {
        private ushort _value;
        /// <summary>
        /// Kept here because the base class holds its navigation service in a private field.
        /// </summary>
        private INavigationService _navigationService;

        public SensorStatusViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService) : base(navigationService, equipmentConfigurationService)
        {
            _navigationService = navigationService;
            BitmapItemViewModels = new ObservableCollection<BitmapItemViewModel>();
        }

        public ushort DimValue
        {
            get
            {
                return _value;
            }

            set
            {
                SetProperty(ref _value, value);
                OnPropertyChanged("DimDisplay");
            }
        }

        public string DimDisplay
        {
            get
            {
                // A level of 0 reads "Off" and 100 reads "On". Any other level is the number
                // followed by the parameter's unit, so 50 with unit "%" gives "50 %".
                return _value == 0
                    ? "Off"
                    : _value == 100
                        ? "On"
                        : $"{_value} {Parameter?.Unit}";
            }
        }

        public ObservableCollection<BitmapItemViewModel> BitmapItemViewModels { get; set; }

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            // A value that is not an integer builds no items and leaves DimValue at 0, which shows
            // "Off".
            if (int.TryParse(parameter.Value, out int valueParameter))
            {
                // GetBytes follows platform byte order, so on a little-endian platform index 0 is
                // the lowest byte. Value 12805 (0x3205) gives flag byte 5 and level 50.
                byte[] intBytes = System.BitConverter.GetBytes(valueParameter);
                DimValue = intBytes[1];
                var byteParameter = (ushort)intBytes[0];
                ParameterHelper.GetBitmapDictionary(Parameter).ForEach(d =>
                {
                    var itemBitmap = new BitmapItemViewModel(d, EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.LanguageItems);
                    ParameterHelper.GetBitmapDictionary(Parameter).TryGetValue(d.Key, out int bitmap);
                    // As in the bitmap editor, an item is set when every bit of its mask is in the
                    // flag byte. Flag byte 5 marks masks 1 and 4.
                    itemBitmap.Selected = (byteParameter & bitmap) == bitmap;
                    BitmapItemViewModels.Add(itemBitmap);
                });
            }
        }

        internal override void CloseView(object obj)
        {
            _navigationService.CloseModal();
        }
    }
}
