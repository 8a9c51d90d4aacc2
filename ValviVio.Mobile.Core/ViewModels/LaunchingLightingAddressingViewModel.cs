/*
 * Steps through the DALI gears one at a time during lighting addressing, letting the user assign
 * the current gear to the blackboard, corridor or window zone, or exclude it. Each command awaits
 * one IDaliService operation under IsBusy and then calls ComputeScreen. ComputeScreen re-reads the
 * current gear number, zone counts, current location and zone mode from the service into bindable
 * string and bool properties. The view model holds no gear state of its own, so what is displayed
 * comes from the service. Closing cancels the learning on the service before trimming the
 * navigation stack and going back.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Enums.Dali;
    using ValviVio.Mobile.Services.Services.Dali;
    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.ViewModels;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class LaunchingLightingAddressingViewModel : ViewModelBase
    {
        #region Fields
        private readonly INavigationService _navigationService;
        private readonly IDaliService _daliService;
        /// <summary>
        /// Gear numbers and counts are kept as strings because they are produced by ToString for
        /// direct display.
        /// </summary>
        private string _currentDetectorNumber;

        private string _nbBlackboard;
        private string _nbCorridor;
        private string _nbWindow;
        private string _nbExclude;

        private bool _currentIsBlackboard;
        private bool _currentIsCorridor;
        private bool _currentIsExclude;
        private bool _currentIsWindow;

        private bool _isAllZone;
        #endregion

        #region Constructors
        public LaunchingLightingAddressingViewModel(INavigationService navigationService,
                                                    IDaliService daliService)
        {
            _navigationService = navigationService;
            _daliService = daliService;

            // TotalDetectorNumber is read once here and, as a plain auto-property, raises no
            // change notification, so it keeps the value the service had at construction; for
            // example 12 gears give "12" for the whole life of the screen.
            TotalDetectorNumber = _daliService.NbTotalGears.ToString();


            PreviousDetectorCmd = new Command(async () => await ShowPrevious());
            NextDetectorCmd = new Command(async () => await ShowNext());

            // All three zone commands share IncludeIn and differ only in the DaliLocation passed;
            // the window zone uses DaliLocation.Windows.
            ToBlackboardCmd = new Command(async () => await IncludeIn(DaliLocation.Blackboard));
            ToCorridorCmd = new Command(async () => await IncludeIn(DaliLocation.Corridor));
            ToWindowCmd = new Command(async () => await IncludeIn(DaliLocation.Windows));
            ExcludeCmd = new Command(async () => await Exclude());

            CloseCmd = new Command(async () => await Close());

            // ComputeScreen runs in the constructor so the first gear is shown before any
            // navigation callback.
            ComputeScreen();
        }
        #endregion

        #region Properties

        /// <summary>
        /// True when the product is not limited to one zone; ComputeScreen derives it as the
        /// negation of IsOnlyOneZone.
        /// </summary>
        public bool IsAllZone
        {
            get { return _isAllZone; }
            set { SetProperty(ref _isAllZone, value); }
        }

        public bool CurrentIsBlackboard
        {
            get { return _currentIsBlackboard; }
            set { SetProperty(ref _currentIsBlackboard, value); }
        }

        public bool CurrentIsCorridor
        {
            get { return _currentIsCorridor; }
            set { SetProperty(ref _currentIsCorridor, value); }
        }

        public bool CurrentIsWindow
        {
            get { return _currentIsWindow; }
            set { SetProperty(ref _currentIsWindow, value); }
        }

        public bool CurrentIsExclude
        {
            get { return _currentIsExclude; }
            set { SetProperty(ref _currentIsExclude, value); }
        }


        public string CurrentDetectorNumber
        {
            get { return _currentDetectorNumber; }
            set { SetProperty(ref _currentDetectorNumber, value); }
        }

        public string TotalDetectorNumber { get; set; }


        public string NbBlackboard
        {
            get { return _nbBlackboard; }
            set { SetProperty(ref _nbBlackboard, value); }
        }

        public string NbCorridor
        {
            get { return _nbCorridor; }
            set { SetProperty(ref _nbCorridor, value); }
        }

        public string NbWindow
        {
            get { return _nbWindow; }
            set { SetProperty(ref _nbWindow, value); }
        }

        public string NbExclude
        {
            get { return _nbExclude; }
            set { SetProperty(ref _nbExclude, value); }
        }


        public ICommand PreviousDetectorCmd { get; }
        public ICommand NextDetectorCmd { get; }

        public ICommand ToBlackboardCmd { get; }

        public ICommand ToCorridorCmd { get; }

        public ICommand ToWindowCmd { get; }
        public ICommand ExcludeCmd { get; }

        public ICommand CloseCmd { get; }

        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
        #endregion

        #region Private Methods

        private void ComputeScreen()
        {
            IsAllZone = !_daliService.CurrentProduct.IsOnlyOneZone;

            // The number is shown exactly as the service holds it, with no offset; for example
            // CurrentNumGear 3 with NbTotalGears 12 displays "3" against "12".
            CurrentDetectorNumber = _daliService.CurrentNumGear.ToString();

            // Counts are re-read on every refresh, so an include or exclude shows up once the
            // service has updated them.
            NbBlackboard = _daliService.CountBlackboard.ToString();
            NbCorridor = _daliService.CountCorridor.ToString();
            NbWindow = _daliService.CountWindow.ToString();

            // When the location is one of these four values, exactly one flag is true.
            // DaliLocation.Exclude maps to the excluded state.
            CurrentIsBlackboard = _daliService.CurrentDaliLocation.Equals(DaliLocation.Blackboard);
            CurrentIsCorridor = _daliService.CurrentDaliLocation.Equals(DaliLocation.Corridor);
            CurrentIsWindow = _daliService.CurrentDaliLocation.Equals(DaliLocation.Windows);
            CurrentIsExclude = _daliService.CurrentDaliLocation.Equals(DaliLocation.Exclude);
        }

        /// <summary>
        /// Get and display next gear
        /// </summary>
        /// <returns>Task</returns>
        private async Task ShowNext()
        {
            IsBusy = true;

            // The service call moves its current gear; ComputeScreen must run after it, not
            // before, or the screen would still show the gear just left.
            await _daliService.GetNextGear();

            ComputeScreen();

            IsBusy = false;
        }

        /// <summary>
        /// Get and display previous gear
        /// </summary>
        /// <returns>Task</returns>
        private async Task ShowPrevious()
        {
            IsBusy = true;

            // Same busy, service call and refresh order as ShowNext, moving the other way.
            await _daliService.GetPreviousGear();

            ComputeScreen();

            IsBusy = false;
        }

        /// <summary>
        /// Exclude gear
        /// </summary>
        /// <returns>Task</returns>
        private async Task Exclude()
        {
            IsBusy = true;

            // After excluding, ComputeScreen re-reads the location, so CurrentIsExclude reflects
            // the service state rather than being set locally.
            await _daliService.ExcludeGear();

            ComputeScreen();

            IsBusy = false;
        }

        /// <summary>
        /// Include gear
        /// </summary>
        /// <param name="location">Gear location</param>
        /// <returns>Task</returns>
        private async Task IncludeIn(DaliLocation location)
        {
            IsBusy = true;

            // The chosen zone flag is not set locally; it comes back from the service's
            // CurrentDaliLocation in ComputeScreen.
            await _daliService.IncludeGear(location);

            ComputeScreen();

            IsBusy = false;
        }


        /// <summary>
        /// Close screen
        /// </summary>
        /// <returns>Task</returns>
        private async Task Close()
        {
            IsBusy = true;
            // IsBusy covers only the cancel call. It is cleared before the stack is trimmed from
            // MasterDaliHomeViewModel's entry and before GoBack runs.
            await _daliService.CancelLeraning();
            IsBusy = false;
            _navigationService.RemoveStackRangeFromIndex(typeof(MasterDaliHomeViewModel), false);
            await _navigationService.GoBack();
        }

        #endregion
    }
}
