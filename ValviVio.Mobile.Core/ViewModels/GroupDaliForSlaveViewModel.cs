/*
 * Lists the DALI groups the slave belongs to and lets the user leave one or all of them, join
 * another, or view a group on the master. ClearGroups rebuilds the Groups collection from
 * IDaliService.CurrentGroups; it runs on RefreshGroupCmd and after each confirmed leave.
 * OnNavigatedTo does not fill the collection, so the list stays empty until one of those runs.
 * SelectedItem keeps the Selected flags of the row view models in step with the current choice,
 * and ItemIsSelected and HaveItem are reset on every rebuild.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Core.MultilingualResources;
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Models.Dali;
    using ValviVio.Mobile.Services.Services;
    using ValviVio.Mobile.Services.Services.Dali;
    using NS.Common.Xamarin.Forms.Services.Dialog;
    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.ViewModels;
    using System;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public class GroupDaliForSlaveViewModel : ViewModelBase
    {
        #region Fields
        private readonly IDialogService _dialogService;
        private readonly INavigationService _navigationService;
        private readonly IResourceService _resourceService;
        private readonly IDaliService _daliService;

        private DaliGroupViewModel _selectedItem;

        private bool _itemIsSelected;
        private bool _haveItem;
        #endregion

        #region Constructors
        public GroupDaliForSlaveViewModel(INavigationService navigationService,
                                          IResourceService resourceService,
                                          IDaliService daliService,
                                          IDialogService dialogService)
        {
            _dialogService = dialogService;
            _navigationService = navigationService;
            _resourceService = resourceService;
            _daliService = daliService;

            Title = resourceService.GetTranslationFromKey("DaliAskGroupTitle");

            Groups = new ObservableCollection<DaliGroupViewModel>();

            // LeaveGroupCmd reads SelectedItem when the command executes, not when it is created.
            LeaveGroupCmd = new Command(async () => await LeaveGroup(SelectedItem));
            LeaveAllGroupCmd = new Command(async () => await LeaveAllGroup());
            JoinGroupCmd = new Command(async () => await NavigateToJoinGroup());
            ViewGroupMasterCmd = new Command(async () => await ViewGroup());
            RefreshGroupCmd = new Command(() => ClearGroups());

            ItemIsSelected = false;
        }
        #endregion

        #region Properties

        public ObservableCollection<DaliGroupViewModel> Groups { get; set; }

        public DaliGroupViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                //To hide selection on all item
                Groups.ForEach(d => d.Selected = false);

                // Every row is deselected first. The new row is marked and ItemIsSelected set only
                // when SetProperty returns true and value is not null. Setting null leaves
                // ItemIsSelected unchanged; it is cleared only by ClearGroups.
                if (SetProperty(ref _selectedItem, value) && value != null)
                {
                    ItemIsSelected = true;
                    SelectedItem.Selected = true;
                }
            }
        }

        public ICommand LeaveGroupCmd { get; set; }

        public ICommand LeaveAllGroupCmd { get; set; }

        public ICommand JoinGroupCmd { get; set; }

        public ICommand ViewGroupMasterCmd { get; set; }

        public ICommand RefreshGroupCmd { get; set; }

        public bool ItemIsSelected
        {
            get { return _itemIsSelected; }
            set {
                SetProperty(ref _itemIsSelected, value);
            }

        }

        public bool HaveItem
        {
            get { return _haveItem; }
            set { SetProperty(ref _haveItem, value); }

        }
        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
        #endregion

        #region Private Methods
        private async Task LeaveGroup(DaliGroupViewModel item)
        {
            // A null item, meaning no row is selected, makes the command do nothing and shows no
            // dialog.
            if(item != null)
            {
                //Ask the confirm
                if (await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("DaliAskGroupTitle"),
                                        _resourceService.GetTranslationFromKey("LeaveGroup") + " ?",
                                        AppResources.Yes,
                                        AppResources.No))
                {
                    await _daliService.ExcludeFromGroup(item.DaliGroup.Id);

                    // ClearGroups rebuilds the rows from CurrentGroups as the service holds them
                    // after the exclusion call has completed.
                    ClearGroups();
                }
            }
        }

        private async Task LeaveAllGroup()
        {
            //Ask the confirm
            if (await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("DaliAskGroupTitle"),
                                    _resourceService.GetTranslationFromKey("LeaveAllGroups") + " ?",
                                    AppResources.Yes,
                                    AppResources.No))
            {
                // Leaving all groups asks for one confirmation and then rebuilds the list the same
                // way as a single leave.
                await _daliService.ExcludeFromAllGroups();

                ClearGroups();
            }
        }

        private async Task NavigateToJoinGroup()
        {
            await _navigationService.NavigateToAsync<DaliGetMasterAdressViewModel>(false);
        }

        private async Task ViewGroup() {
            // Only the selected row's group id is passed to the service.
            await _daliService.ViewGroupMaster(_selectedItem.DaliGroup.Id);
        }

        private void ClearGroups()
        {
            // ItemIsSelected is cleared because the previous row objects are discarded by the
            // rebuild.
            ItemIsSelected = false;
            Groups.Clear();
            foreach (var item in _daliService.CurrentGroups)
            {
                // Each service entry is wrapped in a new DaliGroup and then a new row view model,
                // so previous row objects and their Selected flags are not reused.
                Groups.Add(new DaliGroupViewModel(new DaliGroup(item)));
            }

            // HaveItem is true exactly when at least one group was added; for example 3 service
            // entries give Count 3 and true, and none give false.
            HaveItem = Groups.Count > 0;
        }
        #endregion
    }
}
