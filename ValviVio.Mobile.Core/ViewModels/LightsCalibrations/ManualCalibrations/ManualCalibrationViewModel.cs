/*
 * Drives the five-page manual light calibration: a reference page, a lights-off measurement, the
 * lights-off settings page, a lights-on measurement and the lights-on settings page. The same
 * MeasurementsViewModel instance fills both measurement slots and is switched between its off and
 * on modes, so one object holds both sets of readings. Next and Previous act on the page being
 * left, using the base class's Position, and then call the base to move. Next talks to the
 * calibration service to scan, store averages and send settings. While a measurement page is
 * shown, this view model subscribes to messages from MeasurementsViewModel that enable or disable
 * Next.
 */
using ValviVio.Mobile.Services.Services;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations
{
    public class ManualCalibrationViewModel : CalibrationViewModelBase
    {
        private readonly IDialogService _dialogService;
        private readonly ICalibrationManagerService _calibrationManagerService;
        private readonly IMessagingService _messsagingService;
        private readonly INavigationService _navigationService;
        private readonly IIhmService _ihmService;
        /// <summary>
        /// Shared by pages 1 and 3; its Average is read when leaving either of them.
        /// </summary>
        private readonly MeasurementsViewModel _measurementsViewModel;
        private ObservableCollection<ViewModelBase> _manualCalibrationpages;
        private bool _nextIsEnabled;

        public ManualCalibrationViewModel(IMessagingService messsagingService, 
            INavigationService navigationService, 
            ICalibrationManagerService calibrationManagerService,
            IBleMessagingService bleMessagingService,
            IResourceService resourceService, 
            IIhmService ihmService,
            IDialogService dialogService) : base(bleMessagingService, resourceService)
        {
            _dialogService = dialogService;
            _calibrationManagerService = calibrationManagerService;
            _navigationService = navigationService;
            _measurementsViewModel = new MeasurementsViewModel(messsagingService, ihmService, "lightbulb_off.png",
                ResourceService.GetTranslationFromKey("LightOffSettings"),
                ResourceService.GetTranslationFromKey("TakeOffMeasurements"), true);
            _ihmService = ihmService;
            // Page order matters: the case numbers in Next and Previous match these indices, so
            // inserting a page shifts every case.
            ManualCalibrationPages = new ObservableCollection<ViewModelBase>
            {
                new ReferenceViewModel(),
                _measurementsViewModel,
                new LightSettingsViewModel(ResourceService.GetTranslationFromKey("LightOffSettings"), "manual_step3.png"),
                _measurementsViewModel,
                new LightSettingsViewModel(ResourceService.GetTranslationFromKey("LightOnSettings"), "manual_step5.png")
            };
            // Count is 5 with the pages above.
            Count = ManualCalibrationPages.Count;
            Title = ResourceService.GetTranslationFromKey("TitleManualCalibration");
            _messsagingService = messsagingService;
            NextIsEnabled = true;
        }

        #region PublicProperties

        public ObservableCollection<ViewModelBase> ManualCalibrationPages
        {
            get => _manualCalibrationpages;
            set => SetProperty(ref _manualCalibrationpages, value, null, nameof(ManualCalibrationPages));
        }

        public bool NextIsEnabled { 
            get => _nextIsEnabled; 
            set => SetProperty(ref _nextIsEnabled, value, null, nameof(NextIsEnabled));
        }

        #endregion

        #region OverridenMethods

        public override Task OnNavigatedTo(object navigationData)
        {
            base.OnNavigatedTo(navigationData);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Runs the work for the page being left, awaits it, and only then calls base.Next, so the
        /// page moves after scans, sends and modal navigation finish. Any Next-state subscription
        /// is dropped first, so afterwards only the mode set below, if any, listens. On the
        /// settings pages nothing listens, and Next keeps the value set here.
        /// </summary>
        protected override async void Next(object obj)
        {
            UnsubscribeMessage();
            switch (Position)
            {
                case 0:
                    // Next stays disabled during the scan and the device-found modal; it is
                    // re-enabled only by the outcome below.
                    NextIsEnabled = false;
                    try
                    {
                        await _calibrationManagerService.ScanDevice();
                        await _navigationService.NavigateToModalAsync<CalibrationDeviceFoundViewModel>(false);
                        SendLaserMessage(Laser.LaserOn);
                        if (_calibrationManagerService.CalibrationService != null)
                        {
                            // A stored lights-off value from an earlier pass allows moving on
                            // without new readings; with 0, Next waits for the measurement page to
                            // report a nonzero average.
                            NextIsEnabled = _calibrationManagerService.CalibrationService.LightOffMeasure != 0;
                        }
                        SetMeasurementOffMode();
                    }
                    catch(Exception e)
                    {
                        // On failure, Next is turned back on and the method returns before
                        // base.Next, so the reference page stays shown for another try.
                        Console.WriteLine(e);
                        _dialogService.ShowWarningMessage(ResourceService.GetTranslationFromKey("OperationFailed"),
                            ResourceService.GetTranslationFromKey("CalibrationScanFailedMessage"),
                            MultilingualResources.AppResources.Ok);
                        NextIsEnabled = true;
                        return;
                    }
                    break;
                case 1:
                    // Saves the rounded average of the lights-off readings; Average holds whatever
                    // AverageValue last computed.
                    _calibrationManagerService.CalibrationService.LightOffMeasure = _measurementsViewModel.Average;
                    break;
                case 2:
                    try
                    {
                        await _calibrationManagerService.CalibrationService.SendLightOffSettings();
                    }
                    catch (Exception)
                    {
                        // A failed send only shows a toast; the flow still advances to the
                        // lights-on measurement.
                        _ihmService.ShowToastTop(ResourceService.GetTranslationFromKey("WarningNoResponse"), Color.Red, Color.White);
                    }
                    // Same rule as the lights-off step: an existing lights-on value lets the user
                    // move on without new readings.
                    NextIsEnabled = _calibrationManagerService.CalibrationService.LightOnMeasure != 0;
                    // Switching mode makes the shared measurement page show and edit the lights-on
                    // readings.
                    SetMeasurementOnMode();
                    break;
                case 3:
                    _calibrationManagerService.CalibrationService.LightOnMeasure = _measurementsViewModel.Average;
                    break;
                case 4:
                    try
                    {
                        await _calibrationManagerService.CalibrationService.SendLightOnSettings();
                    }
                    catch (Exception)
                    {
                        _ihmService.ShowToastTop(ResourceService.GetTranslationFromKey("WarningNoResponse"), Color.Red, Color.White);
                    }
                    NextIsEnabled = _calibrationManagerService.CalibrationService.LightOffMeasure != 0;
                    // These flags tell the result modal that a manual run has ended, so it shows
                    // the results button instead of OK.
                    await _navigationService.NavigateToModalAsync<MeasurementsTakenViewModel>(new System.Collections.Generic.Dictionary<string, object>
                    {
                        {"CalibrationProgression", true},
                        {nameof(MeasurementsTakenViewModel.IsManualCalibration), true}
                    }, false);
                    break;
            }
            base.Next(obj);
        }

        /// <summary>
        /// Resets Next to enabled and restores what the page being returned to needs. Going back to
        /// the reference page turns the laser off, to the lights-off measurement re-enters off
        /// mode, and to the lights-on measurement turns the laser on and re-enters on mode. Going
        /// back from page 3 to page 2 needs nothing, as that settings page has no subscription.
        /// </summary>
        protected override  void Previous(object obj)
        {
            UnsubscribeMessage();
            NextIsEnabled = true;
            switch (Position)
            {
                case 1:
                    SendLaserMessage(Laser.LaserOff);
                    break;
                case 2:
                    SetMeasurementOffMode();
                    break;
                case 4:
                    SendLaserMessage(Laser.LaserOn);
                    SetMeasurementOnMode();
                    break;
            }
            base.Previous(obj);
        }

        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// Both channels are removed so that no subscription stays after leaving a measurement
        /// page; this runs on every move, including when nothing is subscribed.
        /// </summary>
        private void UnsubscribeMessage()
        {
            _messsagingService.Unsubscribe<CalibrationNextMessage>(this, "CalibrationNextOffChanged");
            _messsagingService.Unsubscribe<CalibrationNextMessage>(this, "CalibrationNextOnChanged");
        }

        private void SetMeasurementOffMode()
        {
            _measurementsViewModel.SetMode("lightbulb_off.png",
                ResourceService.GetTranslationFromKey("LightOffSettings"),
                ResourceService.GetTranslationFromKey("TakeOffMeasurements"),
                true);
            // Listens on the off channel only, the one MeasurementsViewModel uses while in off
            // mode.
            _messsagingService.Subscribe<CalibrationNextMessage>(this, "CalibrationNextOffChanged", OnNextChanged);
        }

        private void SetMeasurementOnMode()
        {
            _measurementsViewModel.SetMode("lightbulb_on.png",
                ResourceService.GetTranslationFromKey("LightOnSettings"),
                MultilingualResources.AppResources.TakeOnMeasurements,
                false);
            // Listens on the on channel, the one MeasurementsViewModel uses while not in off mode.
            _messsagingService.Subscribe<CalibrationNextMessage>(this, "CalibrationNextOnChanged", OnNextChanged);
        }

        private void OnNextChanged(CalibrationNextMessage obj)
        {
            NextIsEnabled = obj.NextIsEnabled;
        }

        #endregion
    }
}
