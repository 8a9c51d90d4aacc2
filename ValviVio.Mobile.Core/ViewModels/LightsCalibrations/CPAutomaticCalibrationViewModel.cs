/*
 * Runs the four-page automatic calibration wizard for the IrCP light sensor, on top of the paging
 * in CalibrationViewModelBase. Each Next press does the device work for the page being left (laser
 * on, launch calibration, send the gateway lux value, send the lux-meter reading) and then lets
 * the base class move forward. The Next button follows CPMeasureLuxTaken messages from the
 * measurement page, and a GoStepBack message from that page steps the wizard back. Too high a
 * reading, a TooMuch result or a successful final send moves the wizard back one page and opens
 * the results modal.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.AutomaticCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class CPAutomaticCalibrationViewModel : CalibrationViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly ICalibrationManagerService _calibrationManagerService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Page view models shown by the wizard; their order gives the meaning of each Position
        /// value handled in Next and Previous.
        /// </summary>
        private ObservableCollection<ViewModelBase> _automaticCalibrationPages;

        private bool _isNextEnabled;
        public ObservableCollection<ViewModelBase> AutomaticCalibrationPages
        {
            get => _automaticCalibrationPages;
            set => SetProperty(ref _automaticCalibrationPages, value);
        }

        public bool IsNextEnabled
        {
            get => _isNextEnabled;
            private set => SetProperty(ref _isNextEnabled, value);
        }



        /// <summary>
        /// Kept in a field as well as in the page list so that step 3 of Next can read the value
        /// typed on the measurement page.
        /// </summary>
        private readonly CPMeasurementViewModel _measureView;

        public CPAutomaticCalibrationViewModel(INavigationService navigationService, 
            ICalibrationManagerService calibrationManagerService, 
            IDialogService dialogService, 
            IBleMessagingService bleMessagingService,
            IResourceService resourceService,
            IMessagingService messagingService,
            IIhmService ihmService) : base(bleMessagingService, resourceService)
        {
            _navigationService = navigationService;
            _calibrationManagerService = calibrationManagerService;
            _dialogService = dialogService;

            // Forces the IrCP service before any page runs; Next later reads CalibrationService as
            // a CPCalibrationService.
            _calibrationManagerService.ForceService(ApplicationKey.IrCP);
            _measureView = new CPMeasurementViewModel(messagingService, ihmService, string.Empty, "Lux meter mesurement", string.Empty, true);

            AutomaticCalibrationPages = new ObservableCollection<ViewModelBase>{
                new ReferenceViewModel(),
                new CalibrationInstructionsViewModel(string.Empty,
                    string.Empty,
                    "auto_step2.png",
                    ResourceService.GetTranslationFromKey(nameof(AppResources.AutomaticCalibrationPositioningStep))),
                new CalibrationInstructionsViewModel(string.Empty,
                    string.Empty,
                    "auto_step3.png",
                    ResourceService.GetTranslationFromKey(nameof(AppResources.AutomaticCalibrationMoveAwayStep))),
                _measureView
            };
            // Four pages, so Position runs from 0 to 3 and base.Next stops advancing at 3.
            Count = AutomaticCalibrationPages.Count;
            Title = ResourceService.GetTranslationFromKey(nameof(AppResources.AutomaticCalibrationTitle));

            IsNextEnabled = true;

            // The measurement page can ask to go back one page; the handler just runs PreviousCmd.
            messagingService.Subscribe<CPMeasurementViewModel>(this, "AutomaticCalibrationGoStepBack", OnAutomaticCalibrationGoBackStepMessageReceived);
            // Next is enabled only while the last lux-meter value sent by the measurement page was
            // in range (true) and disabled after a rejected one (false).
            messagingService.Subscribe<CPMeasureMessage>(this, "CPMeasureLuxTaken", message => IsNextEnabled = message.Value);
        }

        public override async Task OnNavigatedTo(object navigationData)
        {
            await base.OnNavigatedTo(navigationData);
            // Marks the flow as automatic; CalibrationDeviceFoundViewModel.Close only runs its
            // set-point check when IsAuto is false.
            _calibrationManagerService.IsAuto = true;
        }

        /// <summary>
        /// Position is the page being left. Next is disabled and IsBusy set while the awaited
        /// device calls run, and base.Next at the end moves Position forward and redraws the
        /// progress.
        /// </summary>
        protected override async void Next(object obj)
        {
            IsBusy = true;
            IsNextEnabled = false;
            switch (Position)
            {
                case 0:
                    // Leaving the reference page turns the laser on, and Next stays available.
                    SendLaserMessage(Laser.LaserOn);
                    IsNextEnabled = true;
                    break;
                case 1:
                    // On failure the message is shown and PreviousCmd lowers Position from 1 to 0
                    // and sends LaserOn again; base.Next at the end then raises it back to 1.
                    if (!await (_calibrationManagerService.CalibrationService as CPCalibrationService).TryLaunchCalibration(AutomaticCalibrationMode.FullAutomatic))
                    {
                        IsBusy = false;
                        await _dialogService.ShowMessageAsync(Title, AppResources.CPCalibrationFailed, AppResources.Ok);
                        PreviousCmd.Execute(null);
                    }
                    IsNextEnabled = true;
                    break;
                case 2:
                    // The daylight set point is read before the gateway lux and before the result
                    // check.
                    var lux = await (_calibrationManagerService.CalibrationService as CPCalibrationService).ReadDaylightSetPoint();
                    var gatewayLux = await _calibrationManagerService.ReadLuxGateway();
                    // A gateway reading above 999, or a calibration result already TooMuch, goes straight to
                    // the results.
                    if (gatewayLux > 999 || _calibrationManagerService.CalibrationService.GetResult().Equals(CalibrationResult.TooMuch))
                    {
                        (_navigationService.GetCurrentViewModel() as CalibrationViewModelBase).PreviousCmd.Execute(null);
                        // break leaves only the switch, so IsBusy is cleared and base.Next still
                        // runs after the results modal opens.
                        await _navigationService.NavigateToModalAsync<ResultsLightsCalibrationViewModel>(false);
                        break;
                    }
                    else
                    {
                        // gatewayLux is at most 999 here, so the cast to short keeps its value;
                        // for example 450 is sent as 450.
                        await (_calibrationManagerService.CalibrationService as CPCalibrationService).SendCalValue((short)gatewayLux);
                    }
                    // Next stays disabled on the measurement page until it reports an accepted
                    // value through CPMeasureLuxTaken.
                    IsNextEnabled = false;
                    break;
                case 3:
                    // An empty or non-numeric value (the measurement page clears rejected input to
                    // empty) fails TryParse. Nothing is then sent, and because 3 is Count - 1,
                    // base.Next does not move the page.
                    var succeed = short.TryParse(_measureView.Measure1Value, out short lux2);
                    if (succeed)
                    {
                        succeed = await (_calibrationManagerService.CalibrationService as CPCalibrationService).SendCPCalibration(lux2);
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

        protected override void Previous(object obj)
        {
            // Position is read before base.Previous lowers it, so case 1 means going back to the
            // reference page and case 3 means leaving the measurement page; both turn the laser on
            // again.
            IsNextEnabled = true;
            switch (Position)
            {
                case 1:
                    SendLaserMessage(Laser.LaserOn);
                    break;
                case 3:
                    SendLaserMessage(Laser.LaserOn);
                    break;
            }
            base.Previous(obj);
        }

        private void OnAutomaticCalibrationGoBackStepMessageReceived(MeasurementsViewModel message)
        {
            PreviousCmd.Execute(null);
        }
    }
}
