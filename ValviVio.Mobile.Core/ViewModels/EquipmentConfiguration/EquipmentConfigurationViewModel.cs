/*
 * Drives a product configuration screen. It reads parameter values from a device or loads them
 * from a file, then shows them as title and parameter rows. Nitoo and CP products are read through
 * BLE messages and NFC products through an NFC transaction. OnNavigatedTo resets state, reads
 * values, clones the configuration as the baseline for counting changes, and builds the header and
 * the list. Failed reads collect in _failedRequest, which feeds automatic retries, the retry
 * overlay and the manual retry command. Parameter changes flow through Refresh and
 * RefreshWithParameter, which recount changes, clamp dependents and recompute child visibility.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.FileExplorer;
using ValviVio.Mobile.Services.CustomExceptions;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Baes;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Dialog;
using Xamarin.Forms;
using ValviVio.Mobile.Services.Enums.FileExplorer;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Models.FileExplorer;
using Newtonsoft.Json;
using NS.Common.Xamarin.Forms.Services.Navigation;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public partial class EquipmentConfigurationViewModel : EquipmentConfigurationViewModelBase
    {
        /// <summary>
        /// Used to switch the laser on and off and to send the Nitoo and CP parameter read
        /// requests.
        /// </summary>
        private readonly IBleMessagingService _bleMessagingService;
        /// <summary>
        /// Supplies the root folder used when sharing, the template search for a factory reset, and
        /// the favorite folder opened before saving a macro.
        /// </summary>
        private readonly IFileExplorerService _fileExplorerService;
        private readonly IDialogService _dialogService;
        private readonly IIhmService _ihmService;
        private readonly INfcCommunicationService _nfcCommunicationService;

        /// <summary>
        /// Used only by ShareConfiguration, to send the zipped archive to the cloud.
        /// </summary>
        private readonly IStockeurSpecificService _stockeurSpecificService;
        private readonly IPlatformSpecificService _platformSpecificService;
        /// <summary>
        /// Exposed unchanged through the PairingStatusService property so the view can bind to it.
        /// </summary>
        private readonly IPairingStatusService _pairingStatusService;
        /// <summary>
        /// UpIRPower is called after each automatic resend round. RetrieveIRPower is called when
        /// the retry count reaches three and again at the end of MakeList.
        /// </summary>
        private readonly IIrPowerService _irPowerService;
        /// <summary>
        /// Used once, in the constructor, to subscribe to save notifications.
        /// </summary>
        private readonly IMessagingService _messagingService;
        private readonly IResourceService _resourceService;

        /// <summary>
        /// Created in the constructor, so it exists before OnNavigatedTo calls Reset. Each read
        /// pass sets it up with a step count, and every parameter in the send loops advances it by
        /// one step.
        /// </summary>
        public ProgressBarService ProgressBarService { get; private set; }

        /// <summary>
        /// Holds the parameters whose request threw. An entry is added at most once and removed
        /// when a later request for it answers. Its count drives IsRetryBtnVisible, the busy
        /// overlay, and both the automatic and the manual retry.
        /// </summary>
        private readonly List<ProductParameter> _failedRequest;
        /// <summary>
        /// Holds every built row, hidden ones included, in build order. ConfigurationItemViewModels
        /// shows only a subset of it. ResetView clears it.
        /// </summary>
        private readonly List<ConfigurationItemViewModel> _allItemsList;
        /// <summary>
        /// The displayed rows. Visibility changes insert or remove entries in place, and the sort
        /// steps then replace the whole collection with a sorted copy.
        /// </summary>
        private ObservableCollection<ConfigurationItemViewModel> _configurationItemViewModels;

        private ConfigurationItemViewModel _selectedConfigurationItemViewModel;

        /// <summary>
        /// Set to false while a manual retry is running and back to true when it finishes. Reset
        /// also sets it to true.
        /// </summary>
        private bool _isRetryBtnEnabled;
        public bool IsRetryBtnEnabled
        {
            get { return _isRetryBtnEnabled; }

            set { SetProperty(ref _isRetryBtnEnabled, value); }
        }
        /// <summary>
        /// Shows the loading text while values are being read. It switches to the error text only
        /// once the retry count has reached three and requests still fail.
        /// </summary>
        private string _retryLabel;

        public string RetryLabel
        {
            get { return _retryLabel; }
            set { SetProperty(ref _retryLabel, value); }
        }
        /// <summary>
        /// Maps a parent key to the rows that declare that parent together with an IfParentValue. A
        /// key may combine several names with "&amp;". It is filled by SetUpParameter during
        /// MakeList and emptied by ResetView.
        /// </summary>
        private readonly Dictionary<string, List<ParameterViewModel>> _knownParentChildRelationship = new Dictionary<string, List<ParameterViewModel>>();
        /// <summary>
        /// Filled by GetCountChange inside MakeHeader. Refresh and SetMinMax read it to flag a row
        /// as changed, so it stays null until MakeHeader has run outside factory mode.
        /// </summary>
        private List<Parameter> _changedParameters;
        /// <summary>
        /// Set to true only in SetBulkModeWithFile and never set back in this class. Upload passes
        /// it to the upload page.
        /// </summary>
        private bool _isBulkUploadMode;
        private IEnumerable<MenuConfigurationItemViewModel> _menuConfigurationItemViewModels;


        /// <summary>
        /// Backing field for the menu selection. Its setter clears it directly after running the
        /// action.
        /// </summary>
        private MenuConfigurationItemViewModel _selectedMenuConfigurationItemViewModel;

        #region Private

        private bool _isChanged;
        private bool _isError;
        /// <summary>
        /// A plain auto property with no change notification, so ShowMenu raises the change itself.
        /// </summary>
        public bool IsMenu { get; set; }

        /// <summary>
        /// Header text built by MakeHeader, either the change count or the original settings label.
        /// </summary>
        private string _countChange;
        /// <summary>
        /// The attempt counter shared by CheckRetry and CheckRetryNFC. It is only ever incremented,
        /// so the limit of three counts attempts over the whole life of this instance, not per
        /// load.
        /// </summary>
        private int _retry;

        /// <summary>
        /// Screen-level macro flag. SetMacroModeOn and CloseMacro copy it onto each parameter row.
        /// </summary>
        private bool _isMacro;

        #endregion


        /// <summary>
        /// Icon glyphs for the macro toolbar. The constructor builds both with the same size and
        /// font family.
        /// </summary>
        private FormattedString _selectAllPic;
        private FormattedString _closeMacroPic;
        /// <summary>
        /// Passes the shared services to the base class, keeps the rest in fields, wires the
        /// commands and prepares empty lists. No device access happens here; reading starts in
        /// OnNavigatedTo.
        /// </summary>
        public EquipmentConfigurationViewModel(IEquipmentConfigurationService equipmentConfigurationService, INavigationService navigationService, IBleMessagingService bleMessagingService, IFileExplorerService fileExplorerService, IIhmService ihmService, INfcCommunicationService nfcCommunicationService, IDialogService dialogService, IStockeurSpecificService stockeurSpecificService, IPlatformSpecificService platformSpecificService, IResourceService resourceService, IPairingStatusService pairingStatusService, IIrPowerService irPowerService, IMessagingService messagingService) : base(navigationService, equipmentConfigurationService, dialogService, resourceService, bleMessagingService)
        {
            _dialogService = dialogService;
            _bleMessagingService = bleMessagingService;
            _fileExplorerService = fileExplorerService;
            _ihmService = ihmService;
            _nfcCommunicationService = nfcCommunicationService;
            _stockeurSpecificService = stockeurSpecificService;
            _platformSpecificService = platformSpecificService;
            _resourceService = resourceService;

            _pairingStatusService = pairingStatusService;
            _irPowerService = irPowerService;
            _messagingService = messagingService;
            // Shows a confirmation toast for two and a half seconds whenever a save reports
            // success.
            _messagingService.Subscribe<SaveFileMessage>(this, "SaveOk", async message =>
                    {
                        await ToastFileIsDone();
                    });
            // The handlers take the command parameter and ignore it. RetryCmd wraps the
            // asynchronous Retry in an async lambda so the command can await it.
            UploadCmd = new Command(Upload);
            ShowMenuCmd = new Command(ShowMenu);
            RetryCmd = new Command(async () => { await Retry(); });
            CancelCmd = new Command(Cancel);

            SaveMacroCmd = new Command(SaveMacroAsFile);

            SelectAllMacroCmd = new Command(SelectAllMacro);
            CloseMacroCmd = new Command(CloseMacro);
            IsMenu = false;
            // The constructor clears factory mode so that MakeHeader counts real changes.
            // ResetFromFactoryFile is the only place in this class that sets it to true.
            EquipmentConfigurationService.IsFromFactoryMode = false;
            IsRetryBtnEnabled = true;
            // The overlay shows this text until CheckRetry or CheckRetryNFC switches it to the
            // error text.
            RetryLabel = _resourceService.GetTranslationFromKey("Loading");
            // The collection must exist before any build, because DealChildVisibility inserts into
            // it and DealParentChildVisibility adds to it.
            ConfigurationItemViewModels = new ObservableCollection<ConfigurationItemViewModel>();
            _failedRequest = new List<ProductParameter>();
            _allItemsList = new List<ConfigurationItemViewModel>();


            _selectAllPic = FormattedText.ImageWithText(20, '\uE926', "calberixV1", 0, string.Empty);
            _closeMacroPic = FormattedText.ImageWithText(20, '\uE928', "calberixV1", 0, string.Empty);
            // Must be created before OnNavigatedTo runs, because Reset calls
            // ProgressBarService.Reset at once.
            ProgressBarService = new ProgressBarService();


        }

        private bool _isToastVisible;
        /// <summary>
        /// Shown by ToastFileIsDone for 2500 ms after each successful save.
        /// </summary>
        public bool IsToastVisible
        {
            get { return _isToastVisible; }
            set { SetProperty(ref _isToastVisible, value); }
        }

        private string _toastText;
        public string ToastText
        {
            get { return _toastText; }
            set { SetProperty(ref _toastText, value); }
        }


        /// <summary>
        /// Bound list of visible rows. Replacing the instance raises a property change, so bindings
        /// follow the new sorted copy.
        /// </summary>
        public ObservableCollection<ConfigurationItemViewModel> ConfigurationItemViewModels
        {
            get { return _configurationItemViewModels; }

            set { SetProperty(ref _configurationItemViewModels, value); }
        }

        public ConfigurationItemViewModel SelectedConfigurationItemViewModel
        {
            get { return _selectedConfigurationItemViewModel; }
            set
            {
                // Selection only triggers OnSelected and is then cleared, so tapping the same item
                // again raises the change once more.
                if (SetProperty(ref _selectedConfigurationItemViewModel, value)
                        && value != null)
                {
                    
                    // OnSelected runs on the row before the selection is cleared.
                    SelectedConfigurationItemViewModel.OnSelected();
                    // This nested set passes through SetProperty, but value is null so the branch
                    // is skipped, and the setter does not recurse further.
                    SelectedConfigurationItemViewModel = null;
                }

            }
        }

        public IEnumerable<MenuConfigurationItemViewModel> MenuConfigurationItemViewModels
        {
            get
            { return _menuConfigurationItemViewModels; }
            set { SetProperty(ref _menuConfigurationItemViewModels, value); }
        }

        public MenuConfigurationItemViewModel SelectedMenuConfigurationItemViewModel
        {
            get
            {
                return _selectedMenuConfigurationItemViewModel;
            }
            set
            {
                // The menu item runs its action, closes the menu, and clears the backing field
                // directly so that the next tap on the same item counts as a new selection.
                if (SetProperty(ref _selectedMenuConfigurationItemViewModel, value)
                        && value != null)
                {
                    
                    // The action may start an asynchronous task, such as a reset or a share.
                    // PerformAction does not await it, so this setter returns before that work
                    // finishes.
                    PerformAction(_selectedMenuConfigurationItemViewModel.Action);
                    // ShowMenu toggles the flag. Since a menu item can only be picked while the
                    // menu is open, the toggle closes it.
                    ShowMenu(null);
                    _selectedMenuConfigurationItemViewModel = null;
                }
            }
        }

        /// <summary>
        /// True when MakeHeader counts at least one change. Factory mode forces it to false.
        /// </summary>
        public bool IsChanged
        {
            get { return _isChanged; }
            set { SetProperty(ref _isChanged, value); }
        }

        public bool IsError
        {
            get { return _isError; }
            set { SetProperty(ref _isError, value); }
        }

        public string CountChange
        {
            get { return _countChange; }
            set { SetProperty(ref _countChange, value); }
        }

        /// <summary>
        /// Toggled by SetMacroModeOn and CloseMacro, which also push the value onto every parameter
        /// row.
        /// </summary>
        public bool IsMacro
        {
            get { return _isMacro; }
            set { SetProperty(ref _isMacro, value); }
        }


        public FormattedString SelectAllPic
        {
            get { return _selectAllPic; }
            set { SetProperty(ref _selectAllPic, value); }
        }


        public FormattedString CloseMacroPic
        {
            get { return _closeMacroPic; }
            set { SetProperty(ref _closeMacroPic, value); }
        }


        /// <summary>
        /// Comes from the device in OnNavigatedTo or from the file in SetBulkModeWithFile. Its
        /// ConfigurationProduct type selects the read path in SendParameter. Save, share and macro
        /// work on clones of it.
        /// </summary>
        public ProductSettingsContext ProductSettingsContext { get; set; }
        /// <summary>
        /// Derived from the failed list. Callers must raise a property change for it by hand after
        /// the list changes.
        /// </summary>
        public bool IsRetryBtnVisible
        {
            get { return _failedRequest.Count > 0; }
        }


        /// <summary>
        /// Read-only pass-through of the injected pairing status service.
        /// </summary>
        public IPairingStatusService PairingStatusService
        {
            get { return _pairingStatusService; }
        }

        public Command UploadCmd { get; set; }

        public Command ShowMenuCmd { get; set; }
        public Command RetryCmd { get; set; }
        public Command CancelCmd { get; set; }

        public Command SaveMacroCmd { get; set; }

        public Command SelectAllMacroCmd { get; set; }

        public Command CloseMacroCmd { get; set; }

        /// <summary>
        /// Writes commissioning data into the displayed configuration. It walks every parameter
        /// under every main title and its secondary titles, so parameters not listed under a title
        /// are not touched. Each match runs Refresh and RefreshWithParameter, and both recount
        /// changes, so the cost grows with the number of matches.
        /// </summary>
        public void RefreshByComissionning(CommissioningDevice device)
        {
            foreach (var mainTitle in EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.Display.MainTitles)
            {
                mainTitle.Parameters.ForEach((d =>
                                  {
                                      CheckParameter(device, d);
                                  }));
                foreach (var secondaryTitle in mainTitle.SecondaryTitles)
                {
                    secondaryTitle.Parameters.ForEach((d =>
                                                      {
                                                          CheckParameter(device, d);
                                                      }));
                }
            }

        }

        /// <summary>
        /// Maps six parameter names to fields of the commissioning device and overwrites
        /// Parameter.Value directly. Any other name is ignored and triggers no refresh.
        /// </summary>
        private void CheckParameter(CommissioningDevice device, Parameter d)
        {
            switch (d.Name)
            {
                case "ID_ELIOT_ID":
                    d.Value = device.DeviceId;
                    RefreshParamterForBaes(d);
                    break;
                case "ID_ELIOT_PRIMARY_KEY":
                    d.Value = device.PrimaryKey;
                    RefreshParamterForBaes(d);
                    break;
                case "ID_ELIOT_SECUNDARY_KEY":
                    d.Value = device.SecondaryKey;
                    RefreshParamterForBaes(d);
                    break;
                case "ID_ELIOT_HOST":
                    d.Value = device.HostName;
                    RefreshParamterForBaes(d);
                    break;
                case "ID_PLANT_ID":
                    d.Value = device.PlantId;
                    RefreshParamterForBaes(d);
                    break;
                case "ID_TELECO_NAME":
                    d.Value = device.DeviceName;
                    RefreshParamterForBaes(d);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Refresh runs first so that the row and the bounded dependents carry the new value before
        /// RefreshWithParameter recomputes child visibility from it.
        /// </summary>
        private void RefreshParamterForBaes(Parameter d)
        {
            Refresh(d);
            RefreshWithParameter(d);
        }

       
        /// <summary>
        /// Reset must run before loading so that failures and progress from an earlier visit are
        /// not counted.
        /// </summary>
        public override async Task OnNavigatedTo(object navigationData)
        {
            Reset();
            // Shows the loading overlay. Only the error paths and the final IsRetryBtnVisible
            // check turn it off.
            IsBusy = true;
            IsError = false;
            // The menu is rebuilt on each visit, with titles translated by the resource service.
            BuildMenu();
            // When a ContextSerialization file is passed, the screen works offline from that file
            // in bulk upload mode, with no laser or device reads.
            if (navigationData is Dictionary<string, object> && (navigationData as Dictionary<string, object>).ContainsKey("ContextSerialization"))
            {
                // The value must be a FileInfo. The cast sits outside any try, so a value of
                // another type throws InvalidCastException here.
                var fileToLoad = (FileInfo)(navigationData as Dictionary<string, object>)["ContextSerialization"];
                SetBulkModeWithFile(fileToLoad);
            }
            else
            {
                try
                {
                    // The laser is switched on before any read. The finally block below sends
                    // LaserOff even when a read fails, and also for the application that never
                    // received LaserOn.
                    await SwitchOnLaser();
                    // The configuration context comes from the service before any value is read.
                    // GetEquipementParametersAsync then fills in its parameter values.
                    ProductSettingsContext = await EquipmentConfigurationService.GetEquipmentConfigurationAsync();
                    await GetEquipementParametersAsync(ProductSettingsContext.ConfigurationProduct);
                    // The cloned configuration is the baseline for counting user changes, so it
                    // must be taken after every value has been read.
                    EquipmentConfigurationService.CloneConfiguration();
                }
                catch (Exception e)
                {
                    // Any failure, including ProductIdentificationFailedException from the NFC
                    // retry path, ends the load in the error state. The title, header and list are
                    // not built, and the finally block still turns the laser off.
                    IsError = true;
                    IsBusy = false;
                    return;
                }
                finally
                {
                    await _bleMessagingService.SendLaserMessage(ValviVio.Mobile.Services.Enums.Frames.Laser.LaserOff, false);
                }
            }
            // The title is fetched on both the device path and the file path.
            Title = await EquipmentConfigurationService.GetProductDesignation();
            
            MakeHeader();
            
            // Builds the rows, parent links and visibility from ProductSettingsContext, then sorts
            // the displayed list by Order.
            MakeList();
            // IsRetryBtnVisible is computed, so the view learns about the new failed count only
            // through this explicit notification.
            OnPropertyChanged(nameof(IsRetryBtnVisible));
            // Example: two parameters still failing leave IsBusy true, with the overlay and retry
            // button shown. An empty failed list hides the overlay.
            IsBusy = IsRetryBtnVisible;
        }

        /// <summary>
        /// Refreshes visibility after a parameter changes: first the direct children of that
        /// parameter, then every combined key containing "&amp;", because any parameter can take
        /// part in those conditions. Finally the list is re-sorted by Order, since inserted
        /// children land at title boundaries.
        /// </summary>
        public void RefreshWithParameter(Parameter parameter)
        {
            // The change count is refreshed before visibility, so the header matches the new
            // value.
            MakeHeader();
            
            if (_knownParentChildRelationship.ContainsKey(parameter.Name))
            {
                // Dictionary keys are unique, so Single finds exactly the entry just confirmed by
                // ContainsKey.
                DealChildVisibility(_knownParentChildRelationship.Single(d => d.Key == parameter.Name));
                
            }

            if (_knownParentChildRelationship.Keys.ToList().Exists(d => d.Contains("&")))
            {
                // The keys are copied with ToList before iteration. Each combined key is
                // re-evaluated on every call, whichever parameter changed.
                _knownParentChildRelationship.Keys.ToList().Where(d => d.Contains("&")).ToList().ForEach(_ =>
                {
                    
                    
                    
                    DealChildVisibility(_knownParentChildRelationship.Single(l=>l.Key==_));
                    
                });
            }
            
            // OrderBy is a stable sort, so rows with equal Order keep their current relative
            // position.
            ConfigurationItemViewModels = new ObservableCollection<ConfigurationItemViewModel>(ConfigurationItemViewModels.OrderBy(d => d.Order));
        }

        /// <summary>
        /// Updates the matching row, marked changed when the parameter is in the list of changes,
        /// then clamps dependent parameters. _changedParameters is set by MakeHeader, so MakeHeader
        /// must run first.
        /// </summary>
        public void Refresh(Parameter parameter)
        {
            // Writes the parameter name and value to the console on every refresh.
            Console.WriteLine($"{parameter.Name}, {parameter.Value}");
            MakeHeader();

            (_allItemsList.ToList().Find(d => d is ParameterViewModel && d.ParameterName.Equals(parameter.Name)) as ParameterViewModel)?.Notify(parameter, _changedParameters.Exists(d => d.Name.Equals(parameter.Name)));

            // Clamping runs after the row is notified. A dependent that is clamped is notified
            // too, but its own dependents are not clamped in turn, because SetMinMax does not
            // recurse.
            SetMinMax(parameter);
        }

        /// <summary>
        /// In factory mode the header always reads as original settings and skips GetCountChange,
        /// so _changedParameters keeps its previous contents.
        /// </summary>
        public void MakeHeader()
        {
            // Factory mode returns early, so GetCountChange does not run and the count is not
            // recomputed.
            if (EquipmentConfigurationService.IsFromFactoryMode)
            {
                IsChanged = false;
                CountChange = _resourceService.GetTranslationFromKey("OriginalSettings");
                return;
            }
            // The out argument replaces _changedParameters on every call made outside factory
            // mode.
            var count = EquipmentConfigurationService.GetCountChange(out _changedParameters);
            IsChanged = count != 0;
            // Example: 1 gives "1 Change", 3 gives "3 Changes", and 0 gives the original settings
            // text.
            CountChange = IsChanged ? (count == 1 ? $"{count} {AppResources.Change}" : $"{count} {AppResources.Changes}") : AppResources.OriginalSettings;
        }

        /// <summary>
        /// Sends LaserOn with the second argument false. Only OnNavigatedTo sends the matching
        /// LaserOff. Upload switches the laser on and sends no LaserOff in this class.
        /// </summary>
        private async Task SwitchOnLaser()
        {
            // The DCM1164V1 application never gets the laser on message.
            if (!EquipmentConfigurationService.CurrentApplicationKey.Equals(ApplicationKey.DCM1164V1))
            {
                await _bleMessagingService.SendLaserMessage(ValviVio.Mobile.Services.Enums.Frames.Laser.LaserOn, false);
            }
        }

        /// <summary>
        /// Checks the product against the Nitoo, CP and NFC types in turn and runs the read path of
        /// each type it matches. The Nitoo and CP paths run their automatic retries inside the
        /// awaited send call.
        /// </summary>
        private async Task GetEquipementParametersAsync(ValviVio.Mobile.Services.Models.EquipmentConfiguration.Product configurationProduct)
        {
            var nitoProduct = configurationProduct as NitooProduct;
            if (nitoProduct != null)
            {
                // One progress step per Nitoo parameter. Retries call Setup again only from the
                // manual Retry.
                ProgressBarService.Setup(nitoProduct.Configuration.ConfigurationClusterParameters.Count);
                await SendNitooRequestParameterAsync(nitoProduct.Configuration.ConfigurationClusterParameters);
            }
            var cpProduct = configurationProduct as CPProduct;
            if (cpProduct != null)
            {
                // One progress step per CP parameter, stepped in SendCPRequestParameterAsync
                // whether a read succeeds, fails or is skipped.
                ProgressBarService.Setup(cpProduct.Configuration.ConfigurationCPParameters.Count);
                await SendCPRequestParameterAsync(cpProduct.Configuration.ConfigurationCPParameters);
            }

            var nfcProduct = configurationProduct as NfcProduct;
            if (nfcProduct != null)
            {
                // Clusters are merged in a fixed order: diagnostic, manufacturing, configuration,
                // commissioning, private, request. Clusters that are null are skipped, and the
                // identification cluster is counted only in CountNbBlocs.
                var allParameters = new List<ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster.ClusterParameter>();

                if (nfcProduct.Eeprom.Clusters.Diagnostic != null)
                {
                    allParameters.AddRange(nfcProduct.Eeprom.Clusters.Diagnostic.ConfigurationClusterParameters);
                }

                if (nfcProduct.Eeprom.Clusters.Manufacturing != null)
                {
                    allParameters.AddRange(nfcProduct.Eeprom.Clusters.Manufacturing.ManufacturerClusterParameters);
                }

                if (nfcProduct.Eeprom.Clusters.Configuration != null)
                {
                    allParameters.AddRange(nfcProduct.Eeprom.Clusters.Configuration.ConfigurationClusterParameters);
                }

                if (nfcProduct.Eeprom.Clusters.Commissioning != null)
                {
                    allParameters.AddRange(nfcProduct.Eeprom.Clusters.Commissioning.CommissioningClusterParameters);
                }
                if (nfcProduct.Eeprom.Clusters.Private != null)
                {
                    allParameters.AddRange(nfcProduct.Eeprom.Clusters.Private.PrivateClusterParameters);
                }

                if (nfcProduct.Eeprom.Clusters.Request != null)
                {
                    allParameters.AddRange(nfcProduct.Eeprom.Clusters.Request.RequestClusterParameters);
                }

                var blocIdentification = CountNbBlocs(nfcProduct);
                // The total is one step per cluster parameter plus the block spread from
                // CountNbBlocs, because the cached EEPROM read also reports progress on the same
                // bar.
                ProgressBarService.Setup(allParameters.Count + blocIdentification);
                // The using block disposes the transaction on every exit, including the early
                // return after a failed EEPROM read.
                using (INfcTransaction transaction = await _nfcCommunicationService.StartNewTransaction())
                {
                    // The cache is cleared inside the new transaction, so a retry rereads the
                    // EEPROM instead of reusing blocks from the failed attempt.
                    _nfcCommunicationService.ClearCache();
                    try
                    {
                        await _nfcCommunicationService.ReadFromEepromWithCache(transaction, ProgressBarService);                        
                    }
                    catch (Exception)
                    {
                        // A failed EEPROM read restarts the whole NFC load through CheckRetryNFC.
                        // The return stops this attempt from reading cluster values out of an
                        // incomplete cache.
                        await CheckRetryNFC();
                        return;
                    }
                    // Cluster values are read inside the same transaction that filled the cache.
                    await SendNFCRequestParameterAsync(transaction, allParameters);
                }
            }
        }

        /// <summary>
        /// Removes the parameter if present. Because additions check Contains first, one removal
        /// clears it completely.
        /// </summary>
        private void UpdateFailedRequestList(ProductParameter productParam)
        {
            if (_failedRequest.Contains(productParam))
            {
                _failedRequest.Remove(productParam);
            }
        }

        /// <summary>
        /// Manual retry, reached after automatic retries are exhausted. It rebuilds the whole view
        /// from scratch, because newly read values can change which children are visible.
        /// </summary>
        private async Task Retry()
        {
            // With nothing failed, the command does nothing and the label and enabled state stay
            // as they are.
            if (_failedRequest.Count == 0)
            {
                return;
            }

            IsRetryBtnEnabled = false;
            RetryLabel = _resourceService.GetTranslationFromKey("Loading");
            // The bar is sized to the failed count, not the full parameter list, so it fills from
            // the retried subset only.
            ProgressBarService.Setup(_failedRequest.Count);

            // For Nitoo and CP the send ends in CheckRetry, which resends automatically only while
            // _retry is below 3 and otherwise just updates RetryLabel.
            await SendParameter(_failedRequest);
            // The rows and parent links are dropped because Make rebuilds them from the updated
            // configuration.
            ResetView();
            // The configuration is cloned again after the reread so that the change count in
            // MakeHeader compares against the freshly read values.
            EquipmentConfigurationService.CloneConfiguration();

            // Make recounts the header against the new clone and rebuilds, sorts and displays the
            // rows.
            Make();
            // The page stays busy while any request still fails, which keeps the retry overlay
            // shown.
            IsBusy = IsRetryBtnVisible;

            IsRetryBtnEnabled = true;
        }

        /// <summary>
        /// Resends a list of parameters through the read path that matches the product type. Each
        /// entry is cast to that path's parameter type, so the list must hold only parameters of
        /// the current product.
        /// </summary>
        private async Task SendParameter(List<ProductParameter> failedRequest)
        {
            if (ProductSettingsContext.ConfigurationProduct is NitooProduct)
                await SendNitooRequestParameterAsync(failedRequest.Cast<NitooParameter>().ToList());
            if (ProductSettingsContext.ConfigurationProduct is CPProduct)
                await SendCPRequestParameterAsync(failedRequest.Cast<CPParameter>().ToList());
            if (ProductSettingsContext.ConfigurationProduct is NfcProduct)
            {
                using (INfcTransaction transaction = await _nfcCommunicationService.StartNewTransaction())
                {
                    // The NFC path opens a fresh transaction and reads only the listed clusters.
                    // It neither clears nor refills the EEPROM cache and runs no retry check
                    // afterwards.
                    await SendNFCRequestParameterAsync(transaction, failedRequest.Cast<ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster.ClusterParameter>().ToList());
                }
            }

        }

        /// <summary>
        /// Clears the failed list and progress and re-enables retry. The rows and parent links are
        /// left alone, because ResetView handles those.
        /// </summary>
        private void Reset()
        {
            _failedRequest.Clear();

            ProgressBarService.Reset();

            IsRetryBtnEnabled = true;
        }

        /// <summary>
        /// Reads each cluster parameter by block and byte address, decodes it with TryReadValue,
        /// and applies every decoded value in one batch. Failures are recorded rather than thrown,
        /// so one bad parameter does not stop the rest.
        /// </summary>
        private async Task SendNFCRequestParameterAsync(INfcTransaction transaction, List<ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster.ClusterParameter> parameters)
        {
            // Keyed by parameter name, and used both to collect values and to skip names already
            // read.
            var requestParameters = new Dictionary<string, string>();

            foreach (var parameter in parameters)
            {
                try
                {
                    // A name already read in this pass is skipped, so a parameter listed in two
                    // clusters is requested only once.
                    if (requestParameters.ContainsKey(parameter.Name))
                    {
                        continue;
                    }
                    // Length is in bits, rounded up to whole bytes for the request. Example: a 16-bit
                    // parameter reads 2 bytes and a 12-bit one 2.
                    var read = await _nfcCommunicationService.RequestClusterValue(transaction, Convert.ToInt16(parameter.StartBlocAddress), Convert.ToInt16(parameter.StartByteAddress), (Convert.ToInt16(parameter.Length) + 7) / 8);
                    string value;
                    if (EquipmentConfigurationService.TryReadValue(parameter, read, out value))
                    {
                        // Only values that TryReadValue accepts are applied. A rejected read
                        // leaves the parameter's old value.
                        requestParameters.Add(parameter.Name, value);
                    }
                    // Success, even when TryReadValue rejects the data, removes the parameter from
                    // the failed list. This lets a manual retry clear the entries it has answered.
                    UpdateFailedRequestList(parameter);
                }
                catch (Exception e)
                {
                    // Any exception records the parameter once. The loop then moves on to the next
                    // parameter.
                    if (!_failedRequest.Contains(parameter))
                    {
                        _failedRequest.Add(parameter);
                    }
                }
                finally
                {
                    // The finally block also runs on the duplicate continue. Example: ten entries
                    // with one duplicate name still advance the bar ten steps.
                    ProgressBarService.OneStepCompleted();
                }
            }
            // All values read are applied in one call after the loop. Failed parameters keep their
            // previous values.
            EquipmentConfigurationService.AffectValues(requestParameters);
        }

        /// <summary>
        /// Reads each Nitoo parameter, drops parameters the device reports as errors, applies the
        /// decoded values in one batch, then starts the automatic retry check.
        /// </summary>
        private async Task SendNitooRequestParameterAsync(List<NitooParameter> parameters)
        {
            var requestParameters = new Dictionary<string, string>();
            foreach (var parameter in parameters)
            {
                try
                {
                    // A name already collected in this pass is skipped, and the finally block
                    // still advances the bar.
                    if (requestParameters.ContainsKey(parameter.Name))
                    {
                        continue;
                    }
                    // DT_dictionary_plus parameters are read from EEPROM, and all others through a
                    // Nitoo read command.
                    var read = parameter.DataType.Equals("DT_dictionary_plus") ? (await _bleMessagingService.ReadNitooParameterEeprom(parameter)) : (await _bleMessagingService.RequestNitooParameter(NitooParameterHelper.MakeReadCommand(parameter)));

                    // A device error payload means the product lacks this parameter, so it is
                    // dropped from the configuration rather than retried.
                    if (read?.Payload.IsError() == true)
                    {
                        EquipmentConfigurationService.RemoveParameter(parameter.Name);
                    }
                    else if (EquipmentConfigurationService.TryReadValue(parameter, (IReadableByteContent)read.Payload, out string value))
                    {
                        // Values collect here and are applied only after the whole list has been
                        // tried.
                        requestParameters.Add(parameter.Name, value);
                    }
                    // A parameter removed as unsupported is also cleared from the failed list, so
                    // it is never retried.
                    UpdateFailedRequestList(parameter);
                }
                catch (Exception e)
                {
                    if (!_failedRequest.Contains(parameter))
                    {
                        _failedRequest.Add(parameter);
                    }
                }
                finally
                {
                    ProgressBarService.OneStepCompleted();
                }
            }

            // Values from this pass are applied before any retry runs. Retried values are applied
            // by the nested sends that CheckRetry starts.
            EquipmentConfigurationService.AffectValues(requestParameters);
            await CheckRetry();
        }

        /// <summary>
        /// Reads each CP parameter by table and byte offset, applies the decoded values in one
        /// batch, then runs the automatic retry check.
        /// </summary>
        private async Task SendCPRequestParameterAsync(List<CPParameter> parameters)
        {
            var requestParameters = new Dictionary<string, string>();
            foreach (var parameter in parameters)
            {
                try
                {
                    if (requestParameters.ContainsKey(parameter.Name))
                    {
                        continue;
                    }
                    // Table and ByteOffset are converted to bytes inside the try. A value that
                    // does not fit 0 to 255 throws, and the parameter is recorded as failed.
                    var read = await _bleMessagingService.RequestCpParameter(Convert.ToByte(parameter.Table), Convert.ToByte(parameter.ByteOffset));
                    string value;
                    if (EquipmentConfigurationService.TryReadValue(parameter, (IReadableByteContent)read.Payload, out value))
                    {
                        requestParameters.Add(parameter.Name, value);
                    }
                    UpdateFailedRequestList(parameter);
                }
                catch (Exception e)
                {
                    if (!_failedRequest.Contains(parameter))
                    {
                        _failedRequest.Add(parameter);
                    }
                }
                finally
                {
                    // Every parameter advances the bar once, whether it succeeded, failed or was
                    // skipped as a duplicate.
                    ProgressBarService.OneStepCompleted();
                }
            }
            EquipmentConfigurationService.AffectValues(requestParameters);
            await CheckRetry();
        }

        /// <summary>
        /// Resends only the failed Nitoo or CP parameters, up to three times in all. SendParameter
        /// calls back into the send methods, which call CheckRetry again, so retries nest until the
        /// list is empty or _retry reaches 3.
        /// </summary>
        private async Task CheckRetry()
        {
            // Example: two parameters fail. _retry goes from 0 to 1 and both are resent. One fails
            // again, so the nested check raises _retry to 2 and resends it. It then succeeds, the
            // innermost check finds an empty list, and since _retry is not 3 the label stays
            // unchanged.
            if (_retry < 3 && _failedRequest.Count > 0)
            {
                _retry++;
                // The failed list is copied and cleared before resending, because the send loop
                // adds still-failing parameters back to the same _failedRequest list.
                var parameters = new List<ProductParameter>();
                parameters.AddRange(_failedRequest);
                _failedRequest.Clear();
                await SendParameter(parameters);
                // UpIRPower follows each resend round, after the nested retries under it have
                // finished.
                await _irPowerService.UpIRPower();
            }
            // Only after the third attempt does the view show the retry button and the error
            // label. IR power is restored whether or not requests still fail.
            if (_retry == 3)
            {
                // Once the limit is reached, this block runs again at each nesting level as the
                // calls unwind, so the label is set and RetrieveIRPower is called more than once.
                OnPropertyChanged(nameof(IsRetryBtnVisible));
                // Example: one parameter still failing gives the error text. An empty list gives
                // the loading text.
                RetryLabel = IsRetryBtnVisible ? _resourceService.GetTranslationFromKey("ErrorWhileLoading") : _resourceService.GetTranslationFromKey("Loading");
                await _irPowerService.RetrieveIRPower();
            }
        }

        /// <summary>
        /// This retries the whole NFC product read up to three times. On the third failure it
        /// throws ProductIdentificationFailedException, which OnNavigatedTo catches and shows as an
        /// error state. The counter is not reset by Reset, so it carries across loads.
        /// </summary>
        private async Task CheckRetryNFC()
        {
            // Recursion ends because _retry grows on each call. An attempt that succeeds returns
            // before reaching here.
            if (_retry < 3)
            {
                _retry++;
                // Reruns the whole read for the product, including cache clearing and progress
                // setup, not just the failed clusters.
                await GetEquipementParametersAsync(ProductSettingsContext.ConfigurationProduct);
                return;
            }
            if (_retry == 3)
            {
                OnPropertyChanged(nameof(IsRetryBtnVisible));
                RetryLabel = IsRetryBtnVisible ? _resourceService.GetTranslationFromKey("ErrorWhileLoading") : _resourceService.GetTranslationFromKey("Loading");
                // The exception travels up through GetEquipementParametersAsync to the catch in
                // OnNavigatedTo.
                throw new ProductIdentificationFailedException("Can't read NFC memory");

            }
        }

        /// <summary>
        /// Order matters: items are built, then parent links are registered and refreshed per
        /// parameter, then the visible set is added to the displayed list, and only then sorted.
        /// </summary>
        private void MakeList()
        {
            // The context and _allItemsList are passed here, and the following steps read the rows
            // from _allItemsList.
            BuildConfigurationItemViewModel(ProductSettingsContext, _allItemsList);
            // Each parameter row registers its parent link and runs RefreshWithParameter. That
            // recounts the header and re-sorts the list once per row. While this loop runs, the
            // link map is still incomplete, so DealParentChildVisibility below does the full pass.
            _allItemsList.ToList().FindAll(d => d is ParameterViewModel)
                .ForEach(d =>
                         {
                             SetUpParameter(d as ParameterViewModel);
                         });

            // After ResetView, or on a first load, the displayed list is empty. In that state
            // DealChildVisibility only sets IsVisible, and the rows are added by the pass at the
            // end of DealParentChildVisibility.
            DealParentChildVisibility();

            ConfigurationItemViewModels = new ObservableCollection<ConfigurationItemViewModel>(ConfigurationItemViewModels.OrderBy(d => d.Order));
            // RetrieveIRPower is started without being awaited, and MakeList returns before it
            // completes.
            _irPowerService.RetrieveIRPower();
        }

        /// <summary>
        /// Only rows that name both a parent and an IfParentValue are registered as children. Every
        /// row still triggers a visibility refresh keyed by its own name.
        /// </summary>
        private void SetUpParameter(ParameterViewModel parameterVM)
        {
            var parameter = parameterVM.Parameter;
            if (!string.IsNullOrEmpty(parameter.Parent) && !string.IsNullOrEmpty(parameter.IfParentValue))
            {
                AddKnownParentChildRelationshipForParameter(parameterVM);
            }
            RefreshWithParameter(parameter);
        }

        private void AddKnownParentChildRelationshipForParameter(ParameterViewModel parameterVM)
        {
            var parentName = parameterVM.Parameter.Parent;
            AddKnowed(parentName, parameterVM);
        }

        /// <summary>
        /// Creates the child list the first time a parent key is seen. The row is appended on every
        /// call, and the list does not check for duplicates.
        /// </summary>
        private void AddKnowed(string parentName, ParameterViewModel parameterVM)
        {

            if (!this._knownParentChildRelationship.ContainsKey(parentName))
            {
                _knownParentChildRelationship.Add(parentName, new List<ParameterViewModel>());
            }

            _knownParentChildRelationship[parentName].Add(parameterVM);
        }

        /// <summary>
        /// Keys containing "&amp;" name several parents and use specific visibility rules. All
        /// other keys are a single parent name. After the rules are applied, only visible
        /// parameters and every non-parameter item, such as titles, are shown.
        /// </summary>
        private void DealParentChildVisibility()
        {
            foreach (var keyValuePair in _knownParentChildRelationship)
            {
                if (keyValuePair.Key.Contains("&"))
                {
                    DealChildVisibility(keyValuePair);
                }
                else
                {
                    DealChildVisibility(keyValuePair);
                }
            }

            // Rows are added in _allItemsList order. The sort in MakeList then orders them by
            // Order.
            _allItemsList.ForEach(d =>
                                  {
                                      var param = d as ParameterViewModel;
                                      if (param != null)
                                      {
                                          if (param.IsVisible)
                                          {
                                              ConfigurationItemViewModels.Add(d);
                                          }
                                      }
                                      else
                                      {
                                          ConfigurationItemViewModels.Add(d);
                                      }

                                  });
        }

        /// <summary>
        /// A child is visible only if the parent's numeric value maps to a dataset key listed in
        /// the child's IfParentValue, and the parent row itself is visible. An unparsable parent
        /// value is treated as 0.
        /// </summary>
        private void DealChildVisibility(KeyValuePair<string, List<ParameterViewModel>> parentLine)
        {
            Parameter parent;
            ParameterViewModel parentVM;
            // Resolves the key to a parameter and, when one exists, to its row.
            GetParentParameter(parentLine.Key, out parent, out parentVM);

            // When no parameter matches the key, the children keep their current visibility and
            // position.
            if (parent != null)
            {
                for (int i = 0; i <= parentLine.Value.Count - 1; i++)
                {
                    var child = parentLine.Value[i];
                    int value = 0;
                    // The parent value is parsed for each child. TryParse leaves value at 0 when
                    // parsing fails.
                    int.TryParse(parent.Value, out value);
                    // Finds the dataset entry whose number equals the parent value. Example:
                    // parent Value "1" with a dataset entry keyed "B" for 1 gives "B", so a child
                    // whose IfParentValue is "A;B" becomes visible.
                    string parentValue
                            = ParameterHelper.GetDataset(parent).FirstOrDefault(x => x.Value == value)
                                             .Key;

                    // IfParentValue is matched with a substring Contains, so it can list several
                    // keys in one string.
                    child.IsVisible = !string.IsNullOrEmpty(parentValue) && child.Parameter.IfParentValue.Contains(parentValue);


                    // A parent with no row is treated as visible. Only a parent row that is hidden
                    // hides its children.
                    if (parentVM != null)
                    {
                        child.IsVisible = child.IsVisible && parentVM.IsVisible;
                    }

                    // A visible child is inserted just before the next title after the title that
                    // owns it, or near the end when no title follows. The final sort by Order then
                    // fixes its exact place.
                    var moveAtIndex = 1;
                    // Only visible children are inserted. Hidden ones are removed in the else
                    // branch.
                    if (child.IsVisible)
                    {
                        if (ConfigurationItemViewModels.Count > 0)
                        {
                            // Finds the title whose own parameter list names the child. Example:
                            // in [T1, p1, T2, p2] with the child listed under T1, index is 0, the
                            // first later title is T2 at 2, and the child is inserted at 2, before
                            // T2.
                            var index = ConfigurationItemViewModels.ToList().FindIndex(d =>
                                                                              d is MainTitleViewModel && ((MainTitleViewModel)d).MainTitle.Parameters.Exists(p => p.Name.Equals(child.ParameterName))
                                                                              ||
                                                                              d is SecondaryTitleViewModel && ((SecondaryTitleViewModel)d).SecondaryTitle.Parameters.Exists(p => p.Name.Equals(child.ParameterName)));
                            var candidatesTitle = (ConfigurationItemViewModels.Skip(index + 1)).ToList();
                            if (candidatesTitle.Count > 0 && candidatesTitle.Exists(item => item is MainTitleViewModel || item is SecondaryTitleViewModel))
                            {
                                var insertPosition = candidatesTitle.Find(d => d is MainTitleViewModel || d is SecondaryTitleViewModel);
                                moveAtIndex = ConfigurationItemViewModels.IndexOf(insertPosition);
                            }
                            else
                            {
                                // With no later title, the position is index plus the candidate
                                // count minus one. Example: [T1, p1, p2] with the child under T1
                                // gives 0 + 2 - 1 = 1, so it is inserted before p1 until the sort
                                // moves it.
                                moveAtIndex = index + candidatesTitle.Count - 1;
                            }

                            // A child already displayed is not inserted a second time.
                            if (!ConfigurationItemViewModels.Contains(child))
                            {
                                ConfigurationItemViewModels.Insert(moveAtIndex, child);
                            }
                        }
                    }
                    else
                    {
                        // Hiding a child also removes its own direct children from the list. This
                        // goes one level deep only.
                        ConfigurationItemViewModels.ToList().FindAll(x => x is ParameterViewModel && !string.IsNullOrEmpty(((ParameterViewModel)x).Parameter.Parent) && ((ParameterViewModel)x).Parameter.Parent.Equals(child.ParameterName)).ForEach(x => ConfigurationItemViewModels.Remove(x));
                        // The child itself is removed last. Remove does nothing when the child was
                        // not displayed.
                        ConfigurationItemViewModels.Remove(child);
                    }
                }
            }

        }

        /// <summary>
        /// Matches the parent by substring, so the first parameter name containing the key wins.
        /// Without a row for it, the parameter is taken from all product parameters, and parentVM
        /// stays null.
        /// </summary>
        private void GetParentParameter(string key, out Parameter parentParameter, out ParameterViewModel parentVM)
        {
            // The rows are searched first so that the parent's IsVisible can also be checked.
            parentVM = _allItemsList.ToList().Where(d => d is ParameterViewModel && d.ParameterName.Contains(key)).Select(d => d as ParameterViewModel).FirstOrDefault();
            if (parentVM != null)
            {
                parentParameter = parentVM.Parameter;
            }
            else
            {
                // Returns null when no parameter name contains the key, and DealChildVisibility
                // then skips this entry.
                parentParameter = EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.AllParameters.Where(d => d.Name.Contains(key)).FirstOrDefault();
            }
        }

        /// <summary>
        /// SwitchOnLaser is not awaited, so the catch does not see asynchronous send failures.
        /// </summary>
        private void Upload(object obj)
        {
            try
            {
                SwitchOnLaser();
            }
            catch (Exception)
            {
                Console.WriteLine("cannot send laser on");
            }
            // Navigation is started without being awaited. The flag tells the upload page whether
            // the data came from a file rather than from the device.
            NavigationService.NavigateToAsync<UploadConfigurationViewModel>(new Dictionary<string, object>()
            {
                {"BulkUploadMode", _isBulkUploadMode}
            });
        }


        /// <summary>
        /// Flips the menu flag and notifies by hand, because IsMenu has no notifying setter. It
        /// opens the menu from the command and closes it after a menu selection.
        /// </summary>
        private void ShowMenu(object obj)
        {
            IsMenu = !IsMenu;
            OnPropertyChanged(nameof(IsMenu));
        }

        /// <summary>
        /// Returns to the previous page without saving anything.
        /// </summary>
        private void Cancel(object obj)
        {
            NavigationService.GoBack();
        }


        /// <summary>
        /// Runs the action of the picked menu item. Reset and Share start asynchronous tasks that
        /// are not awaited, and ImportFile and unknown values do nothing.
        /// </summary>
        private void PerformAction(MenuConfigurationAction action)
        {
            switch (action)
            {
                case MenuConfigurationAction.Information:
                    ShowReferenceInformation();
                    break;
                case MenuConfigurationAction.Reset:
                    ResetFromFactoryFile();
                    break;
                case MenuConfigurationAction.Compare:
                    // Opens the sites page with a flag that asks it to compare configurations.
                    NavigationService.NavigateToAsync<SitesViewModel>(new Dictionary<string, object>()
                    {
                        {
                            "CompareConfiguration", MenuConfigurationAction.Compare
                        }
                    });
                    break;

                case MenuConfigurationAction.LoadParameters:
                    // Opens the sites page and then trims the navigation stack from the scan page.
                    // Neither call is awaited.
                    NavigationService.NavigateToAsync<SitesViewModel>();
                    NavigationService.RemoveStackRangeFromIndex(typeof(ScanProductViewModel), false);
                    break;
                case MenuConfigurationAction.Share:
                    ShareConfiguration();
                    break;
                case MenuConfigurationAction.SaveAs:

                    SaveFile();
                    break;
                case MenuConfigurationAction.Macro:
                    SetMacroModeOn();
                    break;
                case MenuConfigurationAction.ImportFile:
                default:
                    break;
            }
        }

        /// <summary>
        /// The configuration and a definition file are written to a folder named after the current
        /// time, zipped next to it, sent to the cloud, and the folder is deleted. Any failure is
        /// only logged, which can leave the folder or zip behind.
        /// </summary>
        private async Task ShareConfiguration()
        {
            try
            {
                // Example: a share made at 14:05:09 creates a folder named from month, day, year,
                // then 14_05_09. The zip is not deleted afterwards, so a second share within the
                // same second finds the archive already there, and the exception is logged.
                string date = DateTime.Now.ToString("MM_dd_yy_H_mm_ss");
                string folderName = DateTime.Now.ToString("MM_dd_yy_H_mm_ss");
                var relativeFolderPath = _fileExplorerService.RootFolder.ToString();

                Directory.CreateDirectory(Path.Combine(relativeFolderPath, folderName));
                // The share works on a clone, so the screen's own context is not changed by
                // serializing.
                EquipmentConfigurationService.SaveAsContext = ValviVio.Mobile.Services.Models.EquipmentConfiguration.ProductSettingsContext.Clone(this.ProductSettingsContext);
                // Despite its name, this string holds the serialized configuration text that is
                // written into the .clu file below.
                string fileName = EquipmentConfigurationService.GetSerializedConfiguration();

                var fullPath = Path.Combine(relativeFolderPath, folderName);
                File.WriteAllText(Path.Combine(relativeFolderPath, folderName, date + ".clu"), fileName);
                // The definition file goes into the same folder before zipping, so the archive
                // carries both files.
                TryAddArchiveDefinitionFile(fullPath);
                // The archive name uses the extension resource, and the upload path uses ".zclu".
                // These must stay equal or the upload points at a missing file.
                ZipFile.CreateFromDirectory(fullPath,
                        Path.Combine(relativeFolderPath, folderName + AppResources.ExtensionArchiveProprietaire));

                // The upload path is rebuilt from the folder name and the ".zclu" extension.
                await _stockeurSpecificService.SaveFileInCloud(null, null, Path.Combine(relativeFolderPath, folderName + ".zclu"));

                // Deletes the working folder and its files. The zip next to it stays.
                Directory.Delete(Path.Combine(relativeFolderPath, folderName), true);

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Writes definition.json with FileLevel All into the folder, and only if that folder
        /// exists. Otherwise it does nothing.
        /// </summary>
        private void TryAddArchiveDefinitionFile(string fullPath)
        {
            var destinationDirectory = new DirectoryInfo(fullPath);
            if (destinationDirectory.Exists)
            {
                string jsonDefinition = JsonConvert.SerializeObject(new ArchiveDefinition()
                {
                    FileLevel = ConfigurationDeepness.All
                });
                File.WriteAllText(Path.Combine(fullPath, "definition.json"), jsonDefinition);
            }
        }

        /// <summary>
        /// Leaves macro mode and clears the selection on every parameter row, hidden rows included.
        /// Each row runs RefreshWithParameter, so the header is recounted and the list re-sorted
        /// once per row.
        /// </summary>
        private void CloseMacro(object obj)
        {
            IsMacro = false;
            _allItemsList.ForEach(d =>
                                  {
                                      if (d is ParameterViewModel)
                                      {
                                          ((ParameterViewModel)d).IsSelected = false;
                                          ((ParameterViewModel)d).IsMacro = IsMacro;
                                          RefreshWithParameter(((ParameterViewModel)d).Parameter);
                                      }
                                  });
        }

        /// <summary>
        /// Enters macro mode on every parameter row, hidden ones included, and refreshes visibility
        /// per row.
        /// </summary>
        private void SetMacroModeOn()
        {
            IsMacro = true;
            _allItemsList.ForEach(d =>
                                  {
                                      if (d is ParameterViewModel)
                                      {
                                          ((ParameterViewModel)d).IsMacro = IsMacro;
                                          RefreshWithParameter(((ParameterViewModel)d).Parameter);
                                      }
                                  });
        }

        /// <summary>
        /// Select-all state, flipped on each call of SelectAllMacro and changed nowhere else in
        /// this class.
        /// </summary>
        bool _selectAll;

        /// <summary>
        /// Toggles selection on settable parameters only. Read-only parameters are never added to a
        /// macro by select-all.
        /// </summary>
        private void SelectAllMacro(object obj)
        {
            _selectAll = !_selectAll;
            _allItemsList.ForEach(d =>
                                  {
                                      if (d is ParameterViewModel && ((ParameterViewModel)d).Parameter.Settable)
                                      {
                                          ((ParameterViewModel)d).IsSelected = _selectAll;
                                          RefreshWithParameter(((ParameterViewModel)d).Parameter);
                                      }
                                  });
        }


        /// <summary>
        /// Looks up a template file by application key and product reference, both upper-cased,
        /// with wildcards. After the user confirms, it reloads from the template as bulk data.
        /// Factory mode must be set before Make so that the header shows original settings.
        /// </summary>
        private async Task ResetFromFactoryFile()
        {
            // Builds a wildcard pattern from the upper-cased application key and product
            // reference. Example: key ABC and reference xyz give "ABC*XYZ*template*".
            var file = _fileExplorerService.SearchFileByName($"{EquipmentConfigurationService.CurrentApplicationKey.ToString().ToUpper()}*{EquipmentConfigurationService.CurrentProductReference.ToUpper()}*template*");
            if (file != null)
            {
                // The reset runs only when the user confirms. Cancelling leaves the screen
                // unchanged.
                if (await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("ResetPop"), _resourceService.GetTranslationFromKey("ResetPopMessage"), _resourceService.GetTranslationFromKey("Reset"), _resourceService.GetTranslationFromKey("Cancel")))
                {
                    // The rows are cleared first so that Make builds the list from the template
                    // alone.
                    ResetView();
                    SetBulkModeWithFile(file);
                    EquipmentConfigurationService.IsFromFactoryMode = true;
                    Make();
                }
            }
            else
            {
                // Without a template, the user only sees a message and the screen is not touched.
                await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("ResetPop"), _resourceService.GetTranslationFromKey("ResetNoTemplate"), _resourceService.GetTranslationFromKey("Ok"));
            }
        }


        private async Task ShowUserThereIsNoFactoryFile()
        {
            await _dialogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("ResetPop"), _resourceService.GetTranslationFromKey("ResetNoTemplate"), _resourceService.GetTranslationFromKey("Ok"));
        }


        /// <summary>
        /// Clears the parent links, the displayed rows and the full row list. The failed list and
        /// the retry counter stay as they are.
        /// </summary>
        private void ResetView()
        {
            _knownParentChildRelationship.Clear();
            ConfigurationItemViewModels.Clear();
            _allItemsList.Clear();
        }

        /// <summary>
        /// Recounts the header, then rebuilds the rows, in the same order that OnNavigatedTo uses.
        /// </summary>
        private void Make()
        {
            MakeHeader();
            MakeList();
        }


        /// <summary>
        /// Builds seven menu entries in display order, each pairing an icon code, a translated
        /// title and an action. ImportFile has no entry.
        /// </summary>
        private void BuildMenu()
        {
            MenuConfigurationItemViewModels = new List<MenuConfigurationItemViewModel>()
            {
                new MenuConfigurationItemViewModel()
                {
                    IconSource = "e928",
                    Title = _resourceService.GetTranslationFromKey("Reset"),
                    Action = MenuConfigurationAction.Reset
                },
                new MenuConfigurationItemViewModel()
                {
                    IconSource = "e929",
                    Title = _resourceService.GetTranslationFromKey("Informations"),
                    Action = MenuConfigurationAction.Information
                },
                new MenuConfigurationItemViewModel()
                {
                    IconSource = "e92a",
                    Title = _resourceService.GetTranslationFromKey("Compare"),
                    Action = MenuConfigurationAction.Compare
                },
                new MenuConfigurationItemViewModel()
                    {IconSource = "e92b", Title = _resourceService.GetTranslationFromKey("ShareConf"), Action = MenuConfigurationAction.Share},
                new MenuConfigurationItemViewModel()
                    {IconSource = "e92c", Title = _resourceService.GetTranslationFromKey("SaveConf"), Action = MenuConfigurationAction.SaveAs},
                new MenuConfigurationItemViewModel()
                    {IconSource = "e906", Title = _resourceService.GetTranslationFromKey("SaveMacro"), Action = MenuConfigurationAction.Macro},
                new MenuConfigurationItemViewModel()
                    {IconSource = "e91e", Title = _resourceService.GetTranslationFromKey("LoadParameters"), Action = MenuConfigurationAction.LoadParameters}
            };
        }

        /// <summary>
        /// Loads a configuration from a file instead of the device. Any failure shows the error
        /// state. The clone becomes the baseline for counting changes.
        /// </summary>
        private void SetBulkModeWithFile(FileInfo file)
        {
            try
            {
                // The service loads the product from the file. If this throws, the flags below are
                // not set and the catch shows the error state.
                EquipmentConfigurationService.SetupProduct(file);
                _isBulkUploadMode = true;
                IsBusy = false;
                // The context is taken from the service after SetupProduct has loaded it.
                ProductSettingsContext = EquipmentConfigurationService.ProductSettings;
                EquipmentConfigurationService.CloneConfiguration();
                // The service uses the file's language items for its translations.
                EquipmentConfigurationService.LanguageSettings = ProductSettingsContext.ApplicativeConfigurationProduct.LanguageItems;
            }
            catch
            {
                IsBusy = false;
                IsError = true;
            }
        }

        /// <summary>
        /// Clones the context into SaveAsContext, then opens the explorer. The navigation is not
        /// awaited.
        /// </summary>
        private void SaveFile()
        {

            EquipmentConfigurationService.SaveAsContext = ValviVio.Mobile.Services.Models.EquipmentConfiguration.ProductSettingsContext.Clone(this.ProductSettingsContext);
            GoToFileExplorerForSaveAs();
        }


        /// <summary>
        /// A macro is the current context with every unselected parameter removed from its titles
        /// and initial values. Only the clone is changed, so the screen's own context stays intact.
        /// </summary>
        private void SaveMacroAsFile()
        {
            EquipmentConfigurationService.SaveAsContext = ValviVio.Mobile.Services.Models.EquipmentConfiguration.ProductSettingsContext.Clone(this.ProductSettingsContext);

            // Every unselected parameter row, hidden ones included, is removed by name from each
            // main title, each secondary title and both init value collections of the clone.
            _allItemsList.FindAll(d => d is ParameterViewModel && !((ParameterViewModel)d).IsSelected).ForEach(item =>
                                                      {
                                                          var name = item.ParameterName;
                                                          EquipmentConfigurationService.SaveAsContext.ApplicativeConfigurationProduct.Display.MainTitles.ForEach(mt =>
                                                                                                                                                                 {
                                                                                                                                                                     var parameterToRemove = mt.Parameters.Find(mtp => mtp.Name.Equals(name));
                                                                                                                                                                     if (parameterToRemove != null)
                                                                                                                                                                     {
                                                                                                                                                                         mt.Parameters.Remove(parameterToRemove);
                                                                                                                                                                     }
                                                                                                                                                                     mt.SecondaryTitles.ForEach(st =>
                                                                                                                                                                         {
                                                                                                                                                                             var parameterToRemoveSt = st.Parameters.Find(mtp => mtp.Name.Equals(name));
                                                                                                                                                                             if (parameterToRemoveSt != null)
                                                                                                                                                                             {
                                                                                                                                                                                 st.Parameters.Remove(parameterToRemoveSt);
                                                                                                                                                                             }
                                                                                                                                                                         });  

                                                          });

                                                          EquipmentConfigurationService.SaveAsContext.ApplicativeConfigurationProduct.ParametersInitValues.Remove(name);
                                                          EquipmentConfigurationService.SaveAsContext.ConfigurationProduct.ParametersInitValues.Remove(name);
                                                      });
            // The explorer is pointed at the favorite folder before the favorites page opens
            // modally with the macro flag.
            _fileExplorerService.NavigateToFolder(_fileExplorerService.FavoriteFolder);
            NavigationService.NavigateToAsync<FavoritesViewModel>(new Dictionary<string, object>()
            {
                {
                    "SaveAsConfiguration", MenuConfigurationAction.Macro
                }
            }, isModal: true, isRootPage: false);
        }

        /// <summary>
        /// Opens the sites page for a save as only when TryToAddStack returns false.
        /// </summary>
        private async Task GoToFileExplorerForSaveAs()
        {
            if (!await NavigationService.TryToAddStack())
            {
                await NavigationService.NavigateToAsync<SitesViewModel>(new Dictionary<string, object>()
                {
                    {"SaveAsConfiguration", MenuConfigurationAction.SaveAs}
                });
            }
        }

        private void ShowReferenceInformation()
        {
            // Opens the documentation address built from the DocUrl resource and the product's
            // DocRef. An invalid result makes the Uri constructor throw.
            Device.OpenUri(new Uri($"{AppResources.DocUrl}/{EquipmentConfigurationService.DocRef}"));
        }

        /// <summary>
        /// Progress steps for the block read: for each cluster present, the spread between its
        /// lowest and highest start block. Example: Identification blocks 2..6 and Configuration
        /// 10..14 give 4 + 4 = 8. The Identification cluster is read without a null check, so it
        /// must be present.
        /// </summary>
        private int CountNbBlocs(ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc.NfcProduct nfcProduct)
        {
            var number = 0;
            // Min and Max throw InvalidOperationException on an empty parameter list, so each
            // cluster that is present must have at least one parameter.
            var begin = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Identification.IdentificationClusterParameters.Min(d => Convert.ToInt16(d.StartBlocAddress)));
            var last = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Identification.IdentificationClusterParameters.Max(d => Convert.ToInt16(d.StartBlocAddress)));
            // Only the spread is counted, not the number of blocks. Example: one parameter, or all
            // at block 4, adds 0.
            number += last - begin;
            if (nfcProduct.Eeprom.Clusters.Configuration != null)
            {
                begin = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Configuration.ConfigurationClusterParameters.Min(d => Convert.ToInt16(d.StartBlocAddress)));
                last = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Configuration.ConfigurationClusterParameters.Max(d => Convert.ToInt16(d.StartBlocAddress)));
                number += last - begin;
            }
            if (nfcProduct.Eeprom.Clusters.Manufacturing != null)
            {
                begin = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Manufacturing.ManufacturerClusterParameters.Min(d => Convert.ToInt16(d.StartBlocAddress)));
                last = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Manufacturing.ManufacturerClusterParameters.Max(d => Convert.ToInt16(d.StartBlocAddress)));
                number += last - begin;
            }
            if (nfcProduct.Eeprom.Clusters.Diagnostic != null)
            {
                begin = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Diagnostic.ConfigurationClusterParameters.Min(d => Convert.ToInt16(d.StartBlocAddress)));
                last = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Diagnostic.ConfigurationClusterParameters.Max(d => Convert.ToInt16(d.StartBlocAddress)));
                number += last - begin;
            }
            if (nfcProduct.Eeprom.Clusters.Commissioning != null)
            {
                begin = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Commissioning.CommissioningClusterParameters.Min(d => Convert.ToInt16(d.StartBlocAddress)));
                last = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Commissioning.CommissioningClusterParameters.Max(d => Convert.ToInt16(d.StartBlocAddress)));
                number += last - begin;
            }
            if (nfcProduct.Eeprom.Clusters.Private != null)
            {
                begin = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Private.PrivateClusterParameters.Min(d => Convert.ToInt16(d.StartBlocAddress)));
                last = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Private.PrivateClusterParameters.Max(d => Convert.ToInt16(d.StartBlocAddress)));
                number += last - begin;
            }
            if (nfcProduct.Eeprom.Clusters.Request != null)
            {
                begin = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Request.RequestClusterParameters.Min(d => Convert.ToInt16(d.StartBlocAddress)));
                last = Convert.ToInt16(nfcProduct.Eeprom.Clusters.Request.RequestClusterParameters.Max(d => Convert.ToInt16(d.StartBlocAddress)));
                number += last - begin;
            }
            return number;
        }

        /// <summary>
        /// Keeps dependent parameters within bounds set by another parameter. When a parameter's
        /// Min or Max names the changed parameter, its value is raised or lowered to match.
        /// Example: with Max pointing to A = 10, a value of 12 becomes 10. Values that do not parse
        /// as decimals are left alone.
        /// </summary>
        private void SetMinMax(Parameter parameter)
        {

            // Checks every parameter row, hidden ones included. A row whose Min names the source
            // parameter takes the Min branch only, so its Max is not checked in the same call.
            _allItemsList.FindAll(d => d is ParameterViewModel).Select(d => d as ParameterViewModel).ToList().ForEach(parameterVM =>
                                                                                                                      {
                                                                                                                          //CheckMin
                                                                                                                          if (!string.IsNullOrEmpty(parameterVM.Parameter.Min) && parameterVM.Parameter.Min.Equals(parameter.Name))
                                                                                                                          {
                                                                                                                              decimal value;
                                                                                                                              decimal valueRef;
                                                                                                                              if (decimal.TryParse(parameterVM.Parameter.Value, out value) && decimal.TryParse(parameter.Value, out valueRef))
                                                                                                                              {
                                                                                                                                  // Example: Min names B, B is 5 and this value is 3,
                                                                                                                                  // so it is raised to 5 by copying B's text value.
                                                                                                                                  if (value < valueRef)
                                                                                                                                  {
                                                                                                                                      parameterVM.Parameter.Value = parameter.Value;
                                                                                                                                      // The changed flag is looked up by the source
                                                                                                                                      // parameter's name, not by the dependent's own name.
                                                                                                                                      parameterVM.Notify(parameterVM.Parameter, _changedParameters.Exists(d => d.Name.Equals(parameter.Name)));
                                                                                                                                  }
                                                                                                                              }
                                                                                                                          }
                                                                                                                          else
                                                                                                                          if (!string.IsNullOrEmpty(parameterVM.Parameter.Max) && parameterVM.Parameter.Max.Equals(parameter.Name))
                                                                                                                          {
                                                                                                                              decimal value;
                                                                                                                              decimal valueRef;
                                                                                                                              if (decimal.TryParse(parameterVM.Parameter.Value, out value) && decimal.TryParse(parameter.Value, out valueRef))
                                                                                                                              {
                                                                                                                                  if (value > valueRef)
                                                                                                                                  {
                                                                                                                                      // The dependent takes the source's raw text, so its
                                                                                                                                      // formatting follows the source value.
                                                                                                                                      parameterVM.Parameter.Value = parameter.Value;
                                                                                                                                      parameterVM.Notify(parameterVM.Parameter, _changedParameters.Exists(d => d.Name.Equals(parameter.Name)));
                                                                                                                                  }

                                                                                                                              }
                                                                                                                          }
                                                                                                                      });
        }

        /// <summary>
        /// Shows the saved message for 2500 ms. A second save during that time restarts the text,
        /// but the first delay still hides the toast when it ends.
        /// </summary>
        private async Task ToastFileIsDone()
        {
            ToastText = _resourceService.GetTranslationFromKey("SavedConfiguration");
            IsToastVisible = true;
            await Task.Delay(2500);
            IsToastVisible = false;
        }
    }
}
