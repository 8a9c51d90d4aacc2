/*
 * Compares the current product's settings with settings loaded from a serialized file and shows
 * the result as one of two views. On arrival, both contexts are turned into item lists. Each
 * initial parameter then gets the matching compared value by parameter name. A filtered copy keeps
 * only differing parameters and their titles, and a count of those parameters decides which view
 * is visible. If the two product references differ, an error dialog is shown and the view closes
 * instead.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.IO;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public class EquipmentCompareViewModel: EquipmentConfigurationViewModelBase
    {
        private readonly IMessagingService _messagingService;
        private readonly IResourceService _resourceService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Filled from the current product's context; its parameter items also receive the compared
        /// values and are the source of the difference-only list.
        /// </summary>
        private readonly List<ConfigurationItemViewModel> _initialConfigurationItems;
        private readonly List<ConfigurationItemViewModel> _comparedConfigurationItems;
        /// <summary>
        /// Built only by ComputeDifferenceOnlyItemList; it holds the same item instances as the
        /// initial list, not copies.
        /// </summary>
        private readonly List<ConfigurationItemViewModel> _differenceOnlyConfigurationItems;

        private bool _showHideDifferences;
        /// <summary>
        /// Set only by CountDifferences; it is not a notifying property, so the visibility
        /// properties that read it are raised by hand there.
        /// </summary>
        private bool _haveNoDifference;
        private int _differencesCount;
        private Command _closeCommand;
        

        public EquipmentCompareViewModel(INavigationService navigationService,
            IMessagingService messagingService,
            IEquipmentConfigurationService equipmentConfigurationService,
            IDialogService dialogService,
            IResourceService resourceService,
            IBleMessagingService bleMessagingService)
            : base(navigationService, 
                  equipmentConfigurationService,
                  dialogService,
                  resourceService,
                  bleMessagingService)

        {
            _messagingService = messagingService;
            _resourceService = resourceService;
            _dialogService = dialogService;
            // Sends "LandScape" on creation; CloseView and OnResumeAfterNavigationGoBack send
            // "Portrait".
            _messagingService.Send(this, "LandScape");
            _initialConfigurationItems = new List<ConfigurationItemViewModel>();
            _comparedConfigurationItems = new List<ConfigurationItemViewModel>();
            _differenceOnlyConfigurationItems = new List<ConfigurationItemViewModel>();
            Title = _resourceService.GetTranslationFromKey("FilesComparison").ToUpper();
            // Starts on the difference-only view rather than the full list.
            ShowHideDifferencesValue = true;
        }

        public bool ShowHideDifferencesValue
        {
            get { return _showHideDifferences; }
            // The three visibility properties are computed from this value and _haveNoDifference,
            // so each must be raised here or bindings stay stale.
            set
            {
                SetProperty(ref _showHideDifferences, value);
                OnPropertyChanged(nameof(IsFullListVisible));
                OnPropertyChanged(nameof(IsDifferenceOnlyListVisible));
                OnPropertyChanged(nameof(IsNoDifferenceLabelVisible));
            }
        }

        /// <summary>
        /// Worked cases: toggle false shows only the full list; toggle true with differences shows
        /// the filtered list; toggle true with none shows only the no-difference label.
        /// </summary>
        public bool IsFullListVisible => !ShowHideDifferencesValue;

        public bool IsDifferenceOnlyListVisible => ShowHideDifferencesValue && !_haveNoDifference;

        public bool IsNoDifferenceLabelVisible => _haveNoDifference && !IsFullListVisible;

        public string NoDifferenceMessage => _resourceService.GetTranslationFromKey("NoDifferenceMessage");

        public List<ConfigurationItemViewModel> InitialConfigurationItems => _initialConfigurationItems;

        public List<ConfigurationItemViewModel> ComparedConfigurationItems => _comparedConfigurationItems;

        public List<ConfigurationItemViewModel> DifferenceOnlyConfigurationItems => _differenceOnlyConfigurationItems;

        public ProductSettingsContext ProductSettingsContext { get; set; }

        public ProductSettingsContext ComparedProductSettingsContext { get; set; }

        /// <summary>
        /// Created on first access and cached, so bindings always get the same Command instance.
        /// </summary>
        public Command Close => _closeCommand ?? (_closeCommand = new Command(CloseView));

        /// <summary>
        /// Without a dictionary holding "ContextSerialization", nothing is built and the lists stay
        /// empty.
        /// </summary>
        public override async Task OnNavigatedTo(object navigationData)
        {

            if (!(navigationData is Dictionary<string, object> data) || !data.ContainsKey("ContextSerialization"))
                return;
            // The stack is popped before any comparison work.
            await NavigationService.PopNavigationStack();
            ProductSettingsContext = EquipmentConfigurationService.ProductSettings;
            var xmlFile = (FileInfo) data["ContextSerialization"];
            EquipmentConfigurationService.SetupComparedProduct(xmlFile);
            ComparedProductSettingsContext = EquipmentConfigurationService.ComparedProductSettings;
            // Only settings for the same product reference are compared; otherwise no lists are
            // built.
            if (EquipmentConfigurationService.CurrentProductReference != EquipmentConfigurationService.ComparedProductReference)
            {
                // The dialog runs on the UI thread, and Close runs only after the user dismisses
                // it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowMessageAsync(
                        _resourceService.GetTranslationFromKey("ComparisonError"),
                        _resourceService.GetTranslationFromKey("NotCompliantComparisonMessage"),
                        _resourceService.GetTranslationFromKey("Ok"));
                    Close.Execute(null);
                    return;
                });
            }
            else
            {
                // Order matters: both lists must exist before compared values are looked up by
                // name, and compared values are assigned before the difference filter reads
                // AreValuesDifferent.
                BuildConfigurationItemViewModel(ProductSettingsContext, _initialConfigurationItems);
                BuildConfigurationItemViewModel(ComparedProductSettingsContext, _comparedConfigurationItems);
                ComputeComparedValues();
                ComputeDifferenceOnlyItemList();
                CountDifferences();
            }

        }

        public override async Task OnResumeAfterNavigationGoBack(object navigationData)
        {
            _messagingService.Send(this, "Portrait");
        }

        private void CloseView(object obj)
        {
            _messagingService.Send(this, "Portrait");
            NavigationService.CloseModal();
        }

        /// <summary>
        /// Only ParameterViewModel items take part; title rows and other items have no value to
        /// compare.
        /// </summary>
        private void ComputeComparedValues()
        {
            foreach (var itItemViewModel in InitialConfigurationItems)
            {
                if (itItemViewModel is ParameterViewModel parameterViewModel)
                {
                    SetComparedItemValue(parameterViewModel);
                }
            }
        }

        private void SetComparedItemValue(ParameterViewModel initialParameterViewModel)
        {
            // Find returns the first item with the same ParameterName; the cast gives null when no
            // item matches or the match is not a parameter, and the parameter is then left without
            // a compared value.
            var comparedParameterViewModel = ComparedConfigurationItems.Find(conf => conf.ParameterName == initialParameterViewModel.ParameterName) as ParameterViewModel;
            if (comparedParameterViewModel == null)
                return;
            initialParameterViewModel.ComparedValue = comparedParameterViewModel.Value.ToString();
            // The second value is copied only for battery parameters.
            if (comparedParameterViewModel.Parameter.DataType == DataType.DT_battery_infos)
                initialParameterViewModel.ComparedValue2 = comparedParameterViewModel.Value2;
        }

        private void ComputeDifferenceOnlyItemList()
        {
            var tempDifferenceOnlyList = new List<ConfigurationItemViewModel>();
            tempDifferenceOnlyList.AddRange(InitialConfigurationItems);
            // Title rows survive this filter because they are not parameters; they are pruned
            // afterwards.
            tempDifferenceOnlyList.RemoveAll(item => item is ParameterViewModel parameterViewModel && !parameterViewModel.AreValuesDifferent);
            RemoveTitlesWithoutChildrenParameters(tempDifferenceOnlyList);
            _differenceOnlyConfigurationItems.AddRange(tempDifferenceOnlyList);
        }

        /// <summary>
        /// A title is dropped when the next row is a title of the same kind, so it has no
        /// parameters under it. Example: [Main A, Main B, param x] removes Main A. Removals are
        /// collected first so indexes stay valid during the scan.
        /// </summary>
        private void RemoveTitlesWithoutChildrenParameters(List<ConfigurationItemViewModel> items)
        {
            var itemsToRemove = new List<ConfigurationItemViewModel>();
            // The count is captured before the loop, and the scan stops at the last adjacent pair.
            for (int i = items.Count, itr = 0; itr < i && itr + 1 < i; itr++)
            {
                var first = items[itr];
                var second = items[itr + 1];
                if (first is MainTitleViewModel && second is MainTitleViewModel) itemsToRemove.Add(first);
                if (first is SecondaryTitleViewModel && second is SecondaryTitleViewModel) itemsToRemove.Add(first);
            }

            itemsToRemove.ForEach(itr => items.Remove(itr));

            RemoveLastTitlesItems(items);
        }

        /// <summary>
        /// Trailing titles have no parameters after them, so they are removed one by one. Example:
        /// [param x, Main B, Secondary C] ends as [param x]. On an empty list LastOrDefault gives
        /// null, which matches neither type and ends the loop.
        /// </summary>
        private void RemoveLastTitlesItems(List<ConfigurationItemViewModel> items)
        {
            var item = items.LastOrDefault();
            while (item is MainTitleViewModel || item is SecondaryTitleViewModel)
            {
                items.Remove(item);
                item = items.LastOrDefault();
            }
        }

        private void CountDifferences()
        {
            // Only parameter rows count; surviving title rows are not differences.
            _differencesCount = _differenceOnlyConfigurationItems.Count(item => item is ParameterViewModel);
            _haveNoDifference = _differencesCount == 0;
            OnPropertyChanged(nameof(IsFullListVisible));
            OnPropertyChanged(nameof(IsDifferenceOnlyListVisible));
            OnPropertyChanged(nameof(IsNoDifferenceLabelVisible));
        }
    }
}
