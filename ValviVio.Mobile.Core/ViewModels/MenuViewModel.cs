/*
 * Drives the side menu: it shows the connected gateway's name, battery level and proximity color,
 * offers infrared power, on/off test and laser controls, and lists navigation entries. Messages
 * subscribed to in the constructor (name, battery, IR level, BLE status, proximity) update the
 * bound properties. OnNavigatedTo reloads the stored gateway name and laser mode. Device actions
 * check the BLE service's connection state at the moment of the call, and menu entries are only
 * added while it reports a connection. Persisted values go through the storage service under the
 * keys "GatewayName", "UUID" and "LaserModeOn".
 */
using ValviVio.Mobile.Services.Enums.Ble;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Core.ViewModels.DirectAddressing;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.Storage;
using ValviVio.Mobile.Services.Services.User;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using NS.Common.Xamarin.Forms.Services.Navigation;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class MenuViewModel : ViewModelBase
    {
        #region Fields

        private readonly INavigationService _navigationService;
        private readonly IStorageService _storageService;
        private readonly IBleMessagingService _bleMessagingService;
        private readonly IBleService _bleService;
        private readonly IIrPowerService _irPowerService;
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;
        private readonly IUserService _userService;

        /// <summary>
        /// A plain List, so only reassignment through MenuItems raises a change notification;
        /// adding items to it does not.
        /// </summary>
        private List<MenuItemViewModel> _menuItems;
        private MenuItemViewModel _selectedMenuItem;

        private string _gatewayName;
        private string _gatewayBatteryLevel;
        private bool _isLaserSwitchEnabled;
        private string _infraredValue;
        private bool _isHigh;
        private bool _isMedium;
        private bool _isLow;
        private bool _showLaser;
        /// <summary>
        /// Both start true, but the constructor's final BleStatusChanged(null) call overwrites them
        /// with the current connection state.
        /// </summary>
        private bool _isOnTest = true;
        private bool _isOffTest = true;
        private Color _gatewayProximityColor;

        #endregion

        public MenuViewModel(INavigationService navigationService,
            IEquipmentConfigurationService equipmentConfigurationService,
            IStorageService storageService,
            IMessagingService messagingService,
            IBleMessagingService bleMessagingService,
            IBleService bleService,
            IIrPowerService irPowerService,
            IUserService userService)
        {
            _navigationService = navigationService;
            _storageService = storageService;
            _bleMessagingService = bleMessagingService;
            _bleService = bleService;
            _irPowerService = irPowerService;
            _equipmentConfigurationService = equipmentConfigurationService;
            // Seeded directly from the current connection; BleStatusChanged refreshes it whenever
            // a BLE status message arrives.
            _isLaserSwitchEnabled = bleService.IsConnected;
            _userService = userService;


            // Starts empty so bindings never see null; entries are only filled in while a BLE
            // connection exists.
            MenuItems = new List<MenuItemViewModel>();

            DisconnectGateway = new Command(ForgetGateway);
            LowInfraredCmd = new Command(SetLowInfrared);
            MediumInfraredCmd = new Command(SetMediumInfrared);
            HighInfraredCmd = new Command(SetHighInfrared);
            OnTestCmd = new Command(SetOnTest);
            OffTestCmd = new Command(SetOffTest);
            // Both navigation commands wrap async methods in async lambdas, so executing the
            // Command returns without waiting for navigation to finish.
            GatewayManagementEntryTappedCmd = new Command(async (x) => await GatewayManagementEntryTapped(x));
            GoToLuxMeterCmd = new Command(async () => await GoToLuxMeter());

            GatewayName = string.Empty;
            GatewayBatteryLevel = string.Empty;
            // Resource lookups need a running Application; without one the fallback is Red, the
            // same fallback as the farthest case in OnChangeProximity.
            GatewayProximityColor = Application.Current != null ? (Color)Application.Current.Resources["ProximityFarest"] : Color.Red;
            GatewayManagementPic = FormattedText.ImageWithText(16, '\ue994', "icomoon", 20, string.Empty);

            //Start listening to these messages to refresh the the Gateway Name and Battery level
            messagingService.Subscribe<GatewayNameUpdateMessage>(this, "GatewayNameUpdated", OnGatewayNameUpdated);
            messagingService.Subscribe<GatewayBatteryLevelUpdateMessage>(this, "GatewayBatteryLevelUpdate", OnGatewayBatteryLevelUpdated);
            messagingService.Subscribe<GatewayIRLevelUpdateMessage>(this, "IRLevel", OnGatewayIRLevelUpdated);
            messagingService.Subscribe<BleStatusMessage>(this, "BleStatusChanged", BleStatusChanged);
            messagingService.Subscribe<ProximityMessage>(this, "ProximityChanged", OnChangeProximity);

            // Called once with null to sync the test buttons, laser switch and menu entries with
            // the connection state at construction time; BleStatusChanged never reads its
            // argument, so null is accepted.
            BleStatusChanged(null);
        }

        #region Public  properties

        public List<MenuItemViewModel> MenuItems
        {
            get => _menuItems;
            set => SetProperty(ref _menuItems, value);
        }

        public MenuItemViewModel SelectedMenuItem
        {
            get => _selectedMenuItem;
            set
            {
                SetProperty(ref _selectedMenuItem, value);
                // A cleared selection (null) does nothing; a real selection marks Menu as the
                // current application key, starts navigation to the item's target view model
                // without awaiting it, then rebuilds the list.
                if (_selectedMenuItem != null)
                {
                    _equipmentConfigurationService.CurrentApplicationKey = ApplicationKey.Menu;
                    _navigationService.NavigateToAsync(SelectedMenuItem.TargetViewModelType);
                    // When connected this replaces MenuItems with fresh instances; when
                    // disconnected the list and the selected item are left unchanged.
                    BuildMenuListItems();
                }
            }
        }

        public string GatewayName
        {
            get => _gatewayName;
            set => SetProperty(ref _gatewayName, value);
        }

        public Color GatewayProximityColor
        {
            get => _gatewayProximityColor;
            set => SetProperty(ref _gatewayProximityColor, value);
        }

        public string GatewayBatteryLevel
        {
            get => _gatewayBatteryLevel;
            set => SetProperty(ref _gatewayBatteryLevel, value);
        }

        public FormattedString GatewayManagementPic { get; set; }

        public Command LowInfraredCmd { get; set; }
        public Command MediumInfraredCmd { get; set; }
        public Command HighInfraredCmd { get; set; }
        public Command DisconnectGateway { get; set; }
        public Command OnTestCmd { get; set; }
        public Command OffTestCmd { get; set; }
        public ICommand GatewayManagementEntryTappedCmd { get; set; }
        public ICommand GoToLuxMeterCmd { get; }

        public bool IsLow
        {
            get => _isLow;
            set => SetProperty(ref _isLow, value);
        }

        public bool IsMedium
        {
            get => _isMedium;
            set => SetProperty(ref _isMedium, value);
        }

        public bool IsHigh
        {
            get => _isHigh;
            set => SetProperty(ref _isHigh, value);
        }

        public string InfraredValue
        {
            get => _infraredValue;
            set => SetProperty(ref _infraredValue, value);
        }

        public bool IsOnTest
        {
            get => _isOnTest;
            set => SetProperty(ref _isOnTest, value);
        }

        public bool IsOffTest
        {
            get => _isOffTest;
            set => SetProperty(ref _isOffTest, value);
        }

        public bool IsLaserSwitchEnabled
        {
            get => _isLaserSwitchEnabled;
            set => SetProperty(ref _isLaserSwitchEnabled, value);
        }


        /// <summary>
        /// Derived from GatewayName, with null mapped to "", so it has no notification of its own;
        /// the message handlers, BuildMenu and ForgetGateway raise it by hand after changing the
        /// name.
        /// </summary>
        public string GatewayInfos => GatewayName ?? "";
        public bool HasGateway => true;
        public bool ShowLaser
        {
            get => _showLaser;
            set
            {
                // Stores the flag and, when it is false while connected, sends LaserOff; because
                // BuildMenu assigns it on every navigation, each visit re-persists the stored
                // value and may resend LaserOff.
                SetProperty(ref _showLaser, value);

                ForceLaserDesactivation(value);

                _storageService.AddOrUpdateProperty("LaserModeOn", value);
            }
        }


        #endregion

        /// <summary>
        /// Completes synchronously; the menu, gateway name and laser mode are reloaded on every
        /// navigation to this view model.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            BuildMenu();
            return Task.FromResult(true);
        }

        private void BuildMenu()
        {
            BuildMenuListItems();
            GatewayName = LoadGatewayName();
            // Example: with no stored "LaserModeOn" key this is false, which, when connected,
            // sends LaserOff through the ShowLaser setter.
            ShowLaser = LoadLaserMode();
            OnPropertyChanged(nameof(GatewayInfos));
        }

        private void BuildMenuListItems()
        {
            // Nothing happens when disconnected: an empty list stays empty and an earlier list
            // stays as it was.
            if (_bleService.IsConnected)
            {
                // Three entries in this order: lights calibration, block addressing, DALI.
                MenuItems = new List<MenuItemViewModel> {
                  new MenuItemViewModel(){ IconSource = "e907", Title = AppResources.MenuLightsCab,TargetViewModelType=typeof(LightsCalibrations.LightsCalibrationViewModel)},
                };

                MenuItems.Add(new MenuItemViewModel() { IconSource = "e905", Title = AppResources.BlockAddressing, TargetViewModelType = typeof(SelectAddressingViewModel) });
                MenuItems.Add(new MenuItemViewModel() { IconSource = "e904", Title = AppResources.MenuDALI, TargetViewModelType = typeof(HomeDaliViewModel) });
            }
        }

        private void SetHighInfrared(object obj)
        {
            // Ignored when High is already selected or there is no connection, so repeated taps
            // send nothing.
            if (IsHigh || !_bleService.IsConnected) return;

            IsHigh = true;
            IsMedium = false;
            IsLow = false;
            InfraredValue = AppResources.InfraredHigh;
            // After SetIRPower, ComputeGatewayIRLevelTraduction reapplies the same exclusive flags
            // and label, leaving the state an incoming IRLevel message for High would produce.
            _irPowerService.SetIRPower(IRPower.High, true);
            ComputeGatewayIRLevelTraduction(IRPower.High);
        }

        private void SetMediumInfrared(object obj)
        {
            // The Medium button maps to IRPower.Normal, which ComputeGatewayIRLevelTraduction also
            // shows as Medium.
            if (IsMedium || !_bleService.IsConnected) return;
            IsHigh = false;
            IsMedium = true;
            IsLow = false;

            InfraredValue = AppResources.InfraredMedium;
            _irPowerService.SetIRPower(IRPower.Normal, true);
            ComputeGatewayIRLevelTraduction(IRPower.Normal);
        }

        private void SetLowInfrared(object obj)
        {
            // Same pattern as High and Medium: skip if Low is already selected or not connected.
            if (IsLow || !_bleService.IsConnected) return;

            IsHigh = false;
            IsMedium = false;
            IsLow = true;

            InfraredValue = AppResources.InfraredLow;
            _irPowerService.SetIRPower(IRPower.Low, true);
            ComputeGatewayIRLevelTraduction(IRPower.Low);
        }

        /// <summary>
        /// Only the stored "UUID" and "GatewayName" keys and the displayed name and battery are
        /// cleared; no BLE call is made here, and the stored laser mode is kept.
        /// </summary>
        private void ForgetGateway(object obj)
        {
            _storageService.RemoveProperty("UUID");
            _storageService.RemoveProperty("GatewayName");

            GatewayName = string.Empty;
            GatewayBatteryLevel = string.Empty;
            OnPropertyChanged(nameof(GatewayInfos));
        }

        #region Tools Private Methods

        private string LoadGatewayName()
        {
            // A missing key yields an empty string instead of null.
            return _storageService.TryRead("GatewayName", out string gatewayName) ? gatewayName : string.Empty;
        }

        private bool LoadLaserMode()
        {
            // True only when the key exists and holds true; a missing key counts as off.
            return _storageService.TryRead("LaserModeOn", out bool mode) && mode;
        }

        private void SetOffTest(object obj)
        {

            // While a request is in flight the flag is false, so further taps are ignored until
            // the task ends.
            if (!_isOffTest) return;

            IsOffTest = false;
            try
            {
                // ContinueWith runs once the task completes in any state (success, fault or
                // cancel), so the button is re-enabled afterwards; the catch covers an exception
                // thrown before a task is returned.
                _bleMessagingService.SetOffTest().ContinueWith(t =>
                {
                    IsOffTest = true;
                });
            }
            catch
            {
                IsOffTest = true;
            }
        }

        private void SetOnTest(object obj)
        {
            // Mirror of SetOffTest, using the IsOnTest flag and the on-test request.
            if (!_isOnTest) return;

            IsOnTest = false;
            try
            {
                _bleMessagingService.SetOnTest().ContinueWith(t =>
                {
                    IsOnTest = true;
                });
            }
            catch
            {
                IsOnTest = true;
            }
        }
        #endregion

        #region Messages Handlers

        private void OnGatewayNameUpdated(GatewayNameUpdateMessage message)
        {
            // Messages without a payload are ignored; a null GatewayName inside a message is shown
            // as empty because GatewayInfos maps null to "".
            if (message == null)
                return;

            GatewayName = message.GatewayName;
            OnPropertyChanged(nameof(GatewayInfos));
        }

        /// <summary>
        /// Act when the Gateway battery level is updated.
        /// </summary>
        /// <param name="message">The message wich contains the Gateway Name and the battery level.</param>
        private void OnGatewayBatteryLevelUpdated(GatewayBatteryLevelUpdateMessage message)
        {
            if (message == null)
                return;

            // Example: Battery.Correct becomes AppResources.Correct; an unlisted value becomes an
            // empty string.
            GatewayBatteryLevel = ComputeGatewayBatteryLevelTraduction(message.GatewayBatteryLevel);
            OnPropertyChanged(nameof(GatewayInfos));
        }

        /// <summary>
        /// Act when the Gateway IRPower level is updated.
        /// </summary>
        /// <param name="message">The message wich contains the Gateway irPower level.</param>
        private void OnGatewayIRLevelUpdated(GatewayIRLevelUpdateMessage message)
        {
            if (message == null)
                return;

            // Only updates the displayed flags and label; unlike the Set*Infrared commands,
            // nothing is sent to the device.
            ComputeGatewayIRLevelTraduction(message.GatewayIRLevel);
        }

        private void OnChangeProximity(ProximityMessage obj)
        {
            // Each known level picks a named app resource color, with a fixed fallback color when
            // no Application exists; any level other than Nearest, Near or Far gets the farthest
            // color.
            switch (obj.Proximity)
            {
                case ProximityLevel.Nearest:
                    GatewayProximityColor = Application.Current != null ? (Color)Application.Current.Resources["ProximityNearest"] : Color.Green;
                    break;
                case ProximityLevel.Near:
                    GatewayProximityColor = Application.Current != null ? (Color)Application.Current.Resources["ProximityNear"] : Color.Yellow;
                    break;
                case ProximityLevel.Far:
                    GatewayProximityColor = Application.Current != null ? (Color)Application.Current.Resources["ProximityFar"] : Color.Orange;
                    break;
                default:
                    GatewayProximityColor = Application.Current != null ? (Color)Application.Current.Resources["ProximityFarest"] : Color.Red;
                    break;
            }
        }
        #endregion

        #region Menu items navigation sent

        private string ComputeGatewayBatteryLevelTraduction(Battery batteryLevel)
        {

            string traduction;

            // Four battery states map to localized strings; the empty default keeps the label
            // blank for any other value.
            switch (batteryLevel)
            {
                case Battery.Empty:
                    traduction = AppResources.Empty;
                    break;
                case Battery.AlmostEmpty:
                    traduction = AppResources.AlmostEmpty;
                    break;
                case Battery.Correct:
                    traduction = AppResources.Correct;
                    break;
                case Battery.Charged:
                    traduction = AppResources.Charged;
                    break;
                default:
                    traduction = string.Empty;
                    break;
            }

            return traduction;
        }

        private void ComputeGatewayIRLevelTraduction(IRPower power)
        {
            // All three flags are cleared first, so at most one is true afterwards; an unknown
            // power leaves all three false and the label empty.
            IsLow = false;
            IsMedium = false;
            IsHigh = false;

            switch (power)
            {
                case IRPower.Low:
                    IsLow = true;
                    InfraredValue = AppResources.InfraredLow;
                    break;
                case IRPower.Normal:
                    IsMedium = true;
                    InfraredValue = AppResources.InfraredMedium;
                    break;
                case IRPower.High:
                    IsHigh = true;
                    InfraredValue = AppResources.InfraredHigh;
                    break;
                default:
                    InfraredValue = string.Empty;
                    break;
            }
        }

        #endregion

        private string FormatGatewayBatteryLevel()
        {
            // Example: "Correct" gives "(Correct)"; a null or empty level gives an empty string,
            // so no bare parentheses appear.
            if (string.IsNullOrEmpty(GatewayBatteryLevel))
                return string.Empty;

            return "(" + GatewayBatteryLevel + ")";
        }

        private void BleStatusChanged(BleStatusMessage obj)
        {
            // The message is not read; the current connection decides. Disconnecting disables both
            // test buttons and the laser switch, which also overrides any in-flight test state.
            IsOnTest = _bleService.IsConnected;
            IsOffTest = _bleService.IsConnected;
            IsLaserSwitchEnabled = _bleService.IsConnected;

            // Fills the menu on connection; on disconnection BuildMenuListItems leaves existing
            // entries in place.
            BuildMenuListItems();
        }

        /// <summary>
        /// Force the deconnection of current laser if the laser mode is not activated, if the current device is connected.
        /// </summary>
        /// <param name="isLaserModeOn">Says if user wants to activate the laser mode</param>
        private void ForceLaserDesactivation(bool isLaserModeOn)
        {
            // Only the off case sends anything; enabling laser mode sends no message here.
            if (!isLaserModeOn && _bleService.IsConnected)
            {
                _bleMessagingService.SendLaserMessage(Laser.LaserOff, true);
            }
        }

        #region Commands

        private Task GatewayManagementEntryTapped(object obj)
        {
            // The command argument is ignored.
            return _navigationService.NavigateToAsync<GatewayManagementViewModel>();
        }

        private async Task GoToLuxMeter() => await _navigationService.NavigateToAsync<LuxMeterViewModel>();

        #endregion
    }
}
