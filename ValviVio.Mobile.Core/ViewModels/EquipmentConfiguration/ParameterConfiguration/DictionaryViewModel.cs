/*
 * Shows a list-type parameter as one item per dataset entry and treats a tap as the final choice.
 * Setting SelectedDictionaryItemViewModel writes that item's Value to the parameter and closes the
 * modal at once, with no separate submit step.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class DictionaryViewModel : DataTypeViewModel
    {
        public DictionaryViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService) : base(navigationService, equipmentConfigurationService)
        {
            DictionaryItemViewModels = new ObservableCollection<DictionaryItemViewModel>();
        }

        public ObservableCollection<DictionaryItemViewModel> DictionaryItemViewModels { get; set; }

        private DictionaryItemViewModel _selectedDictionaryItemViewModel;

        public DictionaryItemViewModel SelectedDictionaryItemViewModel
        {
            get
            {
                return _selectedDictionaryItemViewModel;
            }

            set
            {
                if (SetProperty(ref _selectedDictionaryItemViewModel, value))
                {
                    // A null assignment, such as the list clearing its selection, leaves the
                    // parameter unchanged.
                    if (value != null)
                    {
                        Parameter.Value = _selectedDictionaryItemViewModel.Value;
                        CloseView(null);
                    }
                }
            }
        }

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            ParameterHelper.GetDataset(Parameter).ForEach(d =>
            {
                var itemDic = new DictionaryItemViewModel(d, EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.LanguageItems);
                // Only the item whose integer equals the parameter's current value is marked.
                // Value "2" with entries 1 and 2 marks the second entry, and a value that is not
                // an integer marks none.
                if (int.TryParse(parameter.Value, out int value))
                {
                    itemDic.Selected = value == d.Value;
                }
                DictionaryItemViewModels.Add(itemDic);
            });
        }
    }
}
