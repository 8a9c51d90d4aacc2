/*
 * Lets the user check a DALI installation split into blackboard, corridor and window zones. On
 * arrival it reads the unit counts and a description tuple from the DALI service and shows each
 * zone's level as a percentage. The On, Off and Info commands then send zone commands through the
 * same service and refresh the shown level. Each level comes from one byte: values up to 100 are
 * shown as that percent, and anything else as "--". The window and corridor texts are forced to
 * "--" while their zone has no units.
 */
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Dali;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Command = Xamarin.Forms.Command;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class VerificationDaliViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IDaliService _daliService;
        private readonly IResourceService _resourceService;

        /// <summary>
        /// Placeholder shown when a reading is out of range or a zone has no units. VerifyStatus
        /// also compares new readings against it.
        /// </summary>
        private const string DefaultValue = "--";

        private bool _currentIsBlackboard;
        private bool _currentIsCorridor;
        private bool _currentIsWindow;

        private string _nbWindow;
        private string _nbCorridor;
        private string _nbBlackboard;

        private string _windowsInfo;
        private string _corridorInfo;
        private string _blackboardInfo;

        private bool _onOffBoard;
        private bool _isAllZone;
        private bool _windowIsVisible;
        private bool _corridorIsVisible;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="daliService"></param>
        /// <param name="resourceService"></param>
        public VerificationDaliViewModel(INavigationService navigationService, IDaliService daliService, IResourceService resourceService)
        {
            _navigationService = navigationService;
            _daliService = daliService;
            _resourceService = resourceService;

            Title = _resourceService.GetTranslationFromKey("VerifDaliInstallation");

            OnBlackboardCmd = new Command(async () => { await SendOnToBlackboard(); });

            OffBlackboardCmd = new Command(async () => { await SendOffToBlackboard(); });

            OnCorridorCmd = new Command(async () => { await SendOnToCorridor(); });

            OffCorridorCmd = new Command(async () => { await SendOffToCorridor(); });

            OnWindowCmd = new Command(async () => { await SendOnToWindow(); });

            OffWindowCmd = new Command(async () => { await SendOffToWindow(); });

            InfoBoardCmd = new Command(async () => { await GetInfoBoard(); });
            InfoCorridorCmd = new Command(async () => { await GetInfoCorridor(); });
            InfoWindowsCmd = new Command(async () => { await GetInfoWindows(); });
        }

        #region Properties

        public bool CurrentIsBlackboard
        {
            get => _currentIsBlackboard;
            set => SetProperty(ref _currentIsBlackboard, value);
        }

        public bool CurrentIsCorridor
        {
            get => _currentIsCorridor;
            set => SetProperty(ref _currentIsCorridor, value);
        }

        public bool CurrentIsWindow
        {
            get => _currentIsWindow;
            set => SetProperty(ref _currentIsWindow, value);
        }

        public string NbWindow
        {
            get => _nbWindow;
            set => SetProperty(ref _nbWindow, value);
        }

        public string NbCorridor
        {
            get => _nbCorridor;
            set => SetProperty(ref _nbCorridor, value);
        }

        public string NbBlackboard
        {
            get => _nbBlackboard;
            set => SetProperty(ref _nbBlackboard, value);
        }
        public string WindowsInfo
        {
            get => _windowsInfo;
            set
            {
                // With no window units, every assignment stores DefaultValue, so even the "100%"
                // set by SendOnToWindow shows as "--".
                if (_daliService.CountWindow > 0)
                {
                    SetProperty(ref _windowsInfo, value);
                }
                else
                {
                    SetProperty(ref _windowsInfo, DefaultValue);
                }
            }
        }

        public string CorridorInfo
        {
            get => _corridorInfo;
            set
            {
                // Same rule as WindowsInfo, driven by the corridor count.
                if (_daliService.CountCorridor > 0)
                {
                    SetProperty(ref _corridorInfo, value);
                }
                else
                {
                    SetProperty(ref _corridorInfo, DefaultValue);
                }
            }
        }

        public string BlackboardInfo
        {
            get => _blackboardInfo;
            // Unlike the window and corridor texts, the blackboard text is stored as given,
            // whatever the blackboard count.
            set => SetProperty(ref _blackboardInfo, value);
        }

        public bool IsAllZone
        {
            get => _isAllZone;
            set => SetProperty(ref _isAllZone, value);
        }

        #endregion
        #region Commands

        public ICommand ToBlackboardCmd { get; }
        public ICommand OnBlackboardCmd { get; }
        public ICommand OffBlackboardCmd { get; }
        public ICommand OnCorridorCmd { get; }
        public ICommand OffCorridorCmd { get; }
        public ICommand OnWindowCmd { get; }
        public ICommand OffWindowCmd { get; }
        public ICommand InfoBoardCmd { get; }
        public ICommand InfoCorridorCmd { get; }
        public ICommand InfoWindowsCmd { get; }

        #endregion
        public override async Task OnNavigatedTo(object navigationData)
        {
            IsBusy = true;
            // The tuple is read as the window level in Item1, the blackboard level in Item2 and
            // the corridor level in Item3. The counts are read after the request returns.
            var descriptionBoardCorridorWindow = await _daliService.RequestDescritption();

            NbBlackboard = _daliService.CountBlackboard.ToString();
            NbCorridor = _daliService.CountCorridor.ToString();
            NbWindow = _daliService.CountWindow.ToString();

            // These setters check the service's corridor and window counts. For example, a
            // corridor byte of 40 shows "40%" only when CountCorridor is above zero.
            CorridorInfo = GetValueFromByte(descriptionBoardCorridorWindow.Item3);
            BlackboardInfo = GetValueFromByte(descriptionBoardCorridorWindow.Item2);
            WindowsInfo = GetValueFromByte(descriptionBoardCorridorWindow.Item1);

            // IsAllZone is the inverse of the product's one-zone flag.
            IsAllZone = !_daliService.CurrentProduct.IsOnlyOneZone;
            IsBusy = false;
        }

        private async Task SendOnToBlackboard()
        {
            IsBusy = true;
            // IsBusy brackets each command. The blackboard commands leave BlackboardInfo
            // unchanged.
            await _daliService.SendOnToBlackboard();
            IsBusy = false;
        }

        private async Task SendOffToBlackboard()
        {
            IsBusy = true;
            await _daliService.SendOffToBlackboard();
            IsBusy = false;
        }

        private async Task SendOnToWindow()
        {
            IsBusy = true;
            await _daliService.SendOnToWindow();
            // The shown level is set after the command completes, not read back from the units,
            // and the setter may still replace it with "--".
            WindowsInfo = "100%";
            IsBusy = false;
        }

        private async Task SendOffToWindow()
        {
            IsBusy = true;
            await _daliService.SendOffToWindow();
            WindowsInfo = "0%";
            IsBusy = false;
        }

        private async Task SendOnToCorridor()
        {
            IsBusy = true;
            await _daliService.SendOnToCorridor();
            // As for the window, the corridor level is set to 100% after the command rather than
            // read back.
            CorridorInfo = "100%";
            IsBusy = false;
        }

        private async Task SendOffToCorridor()
        {
            IsBusy = true;
            await _daliService.SendOffToCorridor();
            CorridorInfo = "0%";
            IsBusy = false;
        }

        private async Task GetInfoBoard()
        {
            // Queries with number 3, which this view uses for the blackboard (2 for the corridor,
            // 1 for the window). The previous text is kept when the reply byte is out of range.
            BlackboardInfo = VerifyStatus(GetValueFromByte(await _daliService.SendUnitDescription(3)), BlackboardInfo);
        }

        private async Task GetInfoCorridor()
        {
            CorridorInfo = VerifyStatus(GetValueFromByte(await _daliService.SendUnitDescription(2)), CorridorInfo);
        }

        /// <summary>
        /// Returns oldValue when the new text is DefaultValue. With an old value of "40%" and a
        /// reply of 101, GetValueFromByte gives "--", so "40%" stays.
        /// </summary>
        private string VerifyStatus(string value, string oldValue)
        {
            if (value == DefaultValue)
                return oldValue;
            return value;
        }

        private async Task GetInfoWindows()
        {
            WindowsInfo = VerifyStatus(GetValueFromByte(await _daliService.SendUnitDescription(1)), WindowsInfo);
        }

        private string GetValueFromByte(byte info)
        {
            // A byte of 0 gives "0%", 100 gives "100%", and 101 to 255 give DefaultValue.
            if (info <= 100)
            {
                return $"{info}%";
            }

            return DefaultValue;
        }
    }
}
