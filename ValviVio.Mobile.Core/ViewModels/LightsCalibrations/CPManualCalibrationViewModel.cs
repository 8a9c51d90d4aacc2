/*
 * Runs the four-page manual calibration wizard for the IrCP light sensor. The flow matches the
 * automatic wizard, except that step 2 sends the average from a MeasurementsViewModel page instead
 * of a gateway reading, and step 3 sends the value typed on a CPMeasurementViewModel page. The
 * CPMeasureLuxTaken subscription that drives NextIsEnabled is added when leaving page 1, removed
 * at the start of every Previous and added again when going back from the last page. Too high an
 * average, a TooMuch result or a successful final send moves the wizard back one page and opens
 * the results modal.
 */
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.ObjectModel;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.AutomaticCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Services.Enums.Frames;
using NS.Common.Xamarin.Forms.Services.Dialog;
using ValviVio.Mobile.Services.Messages;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class CPManualCalibrationViewModel : CalibrationViewModelBase
    {
        private readonly IDialogService _dialogService;
        private readonly ICalibrationManagerService _calibrationManagerService;
        private readonly INavigationService _navigationService;
        private readonly IIhmService _ihmService;
        private readonly IMessagingService _messsagingService;

        /// <summary>
        /// Page whose Average is sent to the device when step 2 is left.
        /// </summary>
        private MeasurementsViewModel _measurementsViewModel;
        /// <summary>
        /// Last page, whose Measure1Value is parsed and sent when step 3 is left.
        /// </summary>
        private CPMeasurementViewModel _cpMeasurementViewModel;

        private bool _nextIsEnabled;

        private ObservableCollection<ViewModelBase> _manualCalibrationPages;
        public ObservableCollection<ViewModelBase> ManualCalibrationPages
        {
            get => _manualCalibrationPages;
            set => SetProperty(ref _manualCalibrationPages, value);
        }

        public bool NextIsEnabled
        {
            get => _nextIsEnabled;
            set => SetProperty(ref _nextIsEnabled, value);
        }

        /// <summary>
        /// Holds the daylight set point read when leaving page 2.
        /// </summary>
        private ushort _luxLearnLevel;

        public CPManualCalibrationViewModel(IMessagingService messsagingService,
            INavigationService navigationService,
            ICalibrationManagerService calibrationManagerService,
            IBleMessagingService bleMessagingService,
            IResourceService resourceService,
            IIhmService ihmService,
            IDialogService dialogService)
            : base(bleMessagingService, resourceService)
        {
            _dialogService = dialogService;
            _calibrationManagerService = calibrationManagerService;
            _navigationService = navigationService;
            _ihmService = ihmService;
            _messsagingService = messsagingService;
            
            _measurementsViewModel = new MeasurementsViewModel(messsagingService, ihmService, string.Empty, "Lux meter mesurement", string.Empty, true);
            _cpMeasurementViewModel = new CPMeasurementViewModel(messsagingService, ihmService, string.Empty, "Lux meter mesurement", string.Empty, true);

            // Forces the IrCP service; Next reads CalibrationService as a CPCalibrationService.
            _calibrationManagerService.ForceService(ApplicationKey.IrCP);
            ManualCalibrationPages = new ObservableCollection<ViewModelBase>
            {
                new ReferenceViewModel(),
                new CalibrationInstructionsViewModel(string.Empty,
                    string.Empty,
                    "auto_step2.png",
                    ResourceService.GetTranslationFromKey(nameof(AppResources.AutomaticCalibrationPositioningStep))),
                _measurementsViewModel,
                _cpMeasurementViewModel
            };
            // Four pages, so Position runs from 0 to 3.
            Count = ManualCalibrationPages.Count;
            Title = ResourceService.GetTranslationFromKey(nameof(AppResources.TitleManualCalibration));

            NextIsEnabled = true;
        }

        /// <summary>
        /// Position is the page being left. The device work runs first, then base.Next moves
        /// Position forward unless it is already at 3.
        /// </summary>
        protected override async void Next(object obj)
        {
            IsBusy = true;
            switch (Position)
            {
                case 0:
                    // Leaving the reference page turns the laser on.
                    SendLaserMessage(Laser.LaserOn);
                    NextIsEnabled = true;
                    break;
                case 1:
                    // From here NextIsEnabled follows the measurement pages' accepted (true) or
                    // rejected (false) lux values.
                    _messsagingService.Subscribe<CPMeasureMessage>(this, "CPMeasureLuxTaken", message => NextIsEnabled = message.Value);
                    _measurementsViewModel.Measure1Value = _measurementsViewModel.Measure1Value;
                    if (!await (_calibrationManagerService.CalibrationService as CPCalibrationService).TryLaunchCalibration(AutomaticCalibrationMode.FullAutomatic))
                    {
                        IsBusy = false;
                        await _dialogService.ShowMessageAsync(Title, AppResources.CPCalibrationFailed, AppResources.Ok);
                        // On failure, PreviousCmd lowers Position from 1 to 0, which also removes
                        // the subscription just added, and base.Next then raises it back to 1.
                        PreviousCmd.Execute(null);
                    }
                    break;
                case 2:
                    _luxLearnLevel = await (_calibrationManagerService.CalibrationService as CPCalibrationService).ReadDaylightSetPoint();
                    // An average above 999, or a calibration result already TooMuch, ends the wizard at the
                    // results; otherwise the average goes to the device as a short.
                    if (_measurementsViewModel.Average > 999 || _calibrationManagerService.CalibrationService.GetResult().Equals(CalibrationResult.TooMuch))
                    {
                        (_navigationService.GetCurrentViewModel() as CalibrationViewModelBase).PreviousCmd.Execute(null);
                        // break leaves only the switch, so IsBusy is cleared and base.Next still
                        // runs after the modal opens.
                        await _navigationService.NavigateToModalAsync<ResultsLightsCalibrationViewModel>(false);
                        break;
                    }
                    else
                    {
                        // The average is at most 999 on this branch, so it fits in a short.
                        await (_calibrationManagerService.CalibrationService as CPCalibrationService).SendCalValue((short)_measurementsViewModel.Average);
                    }
                    // Next stays off on the last page until it reports an accepted value.
                    NextIsEnabled = false;
                    break;
                case 3:
                    // An empty or non-numeric value fails TryParse. Nothing is then sent, and
                    // Position stays at 3 because it equals Count - 1.
                    var succeed = short.TryParse(_cpMeasurementViewModel.Measure1Value, out short lux);
                    if (succeed)
                    {
                        succeed = await (_calibrationManagerService.CalibrationService as CPCalibrationService).SendCPCalibration(lux);
                    }
                    if (succeed)
                    {
                        (_navigationService.GetCurrentViewModel() as CalibrationViewModelBase).PreviousCmd.Execute(null);
                        await _navigationService.NavigateToModalAsync<ResultsLightsCalibrationViewModel>(false);
                    }
                    break;
            }
            IsBusy = false;
            base.Next(obj);
        }

        /// <summary>
        /// Sets IsAuto to true here as well, so CalibrationDeviceFoundViewModel.Close skips its
        /// set-point check for this wizard too.
        /// </summary>
        public override async Task OnNavigatedTo(object navigationData)
        {
            await base.OnNavigatedTo(navigationData);
            _calibrationManagerService.IsAuto = true;
        }

        /// <summary>
        /// Drops the subscription first, so NextIsEnabled stays true on earlier pages. Position is
        /// read before base.Previous lowers it.
        /// </summary>
        protected override void Previous(object obj)
        {
            _messsagingService.Unsubscribe<CPMeasureMessage>(this, "CPMeasureLuxTaken");
            NextIsEnabled = true;
            switch (Position)
            {
                case 1:
                    SendLaserMessage(Laser.LaserOn);
                    break;
                case 3:
                    // Going back from the last page lands on page 2, a measurement page, so the
                    // subscription is restored there and the laser turned on.
                    _messsagingService.Subscribe<CPMeasureMessage>(this, "CPMeasureLuxTaken", message => NextIsEnabled = message.Value);
                    SendLaserMessage(Laser.LaserOn);
                    break;
            }
            base.Previous(obj);
        }
    }
}
