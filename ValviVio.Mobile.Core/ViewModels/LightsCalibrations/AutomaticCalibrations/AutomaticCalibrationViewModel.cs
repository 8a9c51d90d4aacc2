/*
 * Runs a four-page automatic light-calibration wizard: a reference page, then three instruction
 * pages (lights off while positioning, lights off while moving away, lights on). Next does device
 * work tied to the current Position. At 0 it scans for the device and shows a device-found modal.
 * At 2 it launches the lights-off calibration. At 3 it reads the daylight set point, then launches
 * the lights-on calibration. Any failure shows a warning and keeps the wizard on the same page.
 * Laser on/off messages are sent as the user moves between pages. A MeasurementsTakenViewModel can
 * step the wizard back through a messaging subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations.AutomaticCalibrations
{
    public class AutomaticCalibrationViewModel : CalibrationViewModelBase
    {
        readonly INavigationService _navigationService;
        readonly ICalibrationManagerService _calibrationManagerService;
        readonly IDialogService _dialogService;

        private ObservableCollection<ViewModelBase> _automaticCalibrationPages;
        /// <summary>
        /// Bound to the Next button. It is cleared while Next awaits device work, so a second tap
        /// cannot start overlapping operations.
        /// </summary>
        private bool _isNextEnabled;

        public AutomaticCalibrationViewModel(
            INavigationService navigationService,
            ICalibrationManagerService calibrationManagerService,
            IMessagingService messagingService,
            IBleMessagingService bleMessagingService,
            IResourceService resourceService,
            IDialogService dialogService)
            : base(bleMessagingService, resourceService)
        {
            _navigationService = navigationService;
            _calibrationManagerService = calibrationManagerService;
            _dialogService = dialogService;

            // The order of pages matters: each index is the Position that Next and Previous switch
            // on. For example, index 2 is the move-away page that starts the lights-off
            // calibration.
            AutomaticCalibrationPages = new ObservableCollection<ViewModelBase>
            {
                new ReferenceViewModel(),
                new CalibrationInstructionsViewModel(
                    "lightbulb_off.png",
                    ResourceService.GetTranslationFromKey("LightsOff"),
                    "auto_step2.png",
                    ResourceService.GetTranslationFromKey("AutomaticCalibrationPositioningStep")),
                new CalibrationInstructionsViewModel(
                    "lightbulb_off.png",
                    ResourceService.GetTranslationFromKey("LightsOff"),
                    "auto_step3.png",
                    ResourceService.GetTranslationFromKey("AutomaticCalibrationMoveAwayStep")),
                new CalibrationInstructionsViewModel(
                    "lightbulb_on.png",
                    ResourceService.GetTranslationFromKey("LightsOn"),
                    "auto_step4.png",
                    ResourceService.GetTranslationFromKey("AutomaticCalibrationTurnLightOnStep"))
            };

            // Count tells the base wizard how many pages exist, here 4.
            Count = AutomaticCalibrationPages.Count;
            Title = ResourceService.GetTranslationFromKey("AutomaticCalibrationTitle");

            IsNextEnabled = true;

            // When a MeasurementsTakenViewModel sends "AutomaticCalibrationGoStepBack", the wizard
            // runs its own PreviousCmd, so the laser handling in Previous applies there as well.
            messagingService.Subscribe<MeasurementsTakenViewModel>(
                this, 
                "AutomaticCalibrationGoStepBack", 
                OnAutomaticCalibrationGoBackStepMessageReceived);
        }

        public ObservableCollection<ViewModelBase> AutomaticCalibrationPages
        {
            get => _automaticCalibrationPages;
            set => SetProperty(ref _automaticCalibrationPages, value);
        }

        public bool IsNextEnabled
        {
            get => _isNextEnabled;
            set => SetProperty(ref _isNextEnabled, value);
        }

        public override Task OnNavigatedTo(object navigationData)
        {
            base.OnNavigatedTo(navigationData);

            return Task.FromResult(true);
        }

        /// <summary>
        /// This is async void, so callers cannot await it and exceptions outside the try blocks are
        /// not returned to them. Each failure path re-enables Next and returns before base.Next, so
        /// Position advances only when the step's device work succeeds.
        /// </summary>
        protected override async void Next(object obj)
        {
            IsNextEnabled = false;

            switch (Position)
            {
                case 0:
                    try
                    {
                        // The device-found modal opens only after the scan completes without
                        // throwing.
                        await _calibrationManagerService.ScanDevice();
                        await _navigationService.NavigateToModalAsync<CalibrationDeviceFoundViewModel>();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        _dialogService.ShowWarningMessage(MultilingualResources.AppResources.OperationFailed,
                                    MultilingualResources.AppResources.CalibrationScanFailedMessage, 
                                    MultilingualResources.AppResources.Ok);
                        IsNextEnabled = true;
                        return;
                    }
                    finally
                    {
                        // Because this is in finally, the laser-on message is sent whether the
                        // scan succeeded or failed, including just before the early return.
                        SendLaserMessage(Laser.LaserOn);
                    }
                    break;

                // Position 1 has no case and advances straight away. Position 2 starts the
                // lights-off measurement.
                case 2:
                    if (await _calibrationManagerService.CalibrationService.TryLaunchCalibration(AutomaticCalibrationMode.LightsOff))
                    {
                        // Passing false tells the measurements page this is the lights-off run;
                        // the lights-on run below passes true.
                        await _navigationService.NavigateToModalAsync<MeasurementsTakenViewModel>(new Dictionary<string, object>
                        {
                            { "CalibrationProgression", false }
                        });
                    }
                    else
                    {
                        _dialogService.ShowWarningMessage(MultilingualResources.AppResources.OperationFailed,
                                    MultilingualResources.AppResources.CalibrationOperationFailedMessage, 
                                    MultilingualResources.AppResources.Ok);
                        IsNextEnabled = true;
                        return;
                    }
                    break;

                case 3:
                    
                    // The set point is stored on the calibration service before the lights-on run
                    // starts. If the read throws, the calibration is not launched.
                    try
                    {
                        // read and save daylight set point value
                        _calibrationManagerService.CalibrationService.Daylightsetpoint = await _calibrationManagerService.CalibrationService.ReadDaylightSetPoint();
                    }
                    catch
                    {
                        _dialogService.ShowWarningMessage(MultilingualResources.AppResources.OperationFailed,
                                    MultilingualResources.AppResources.CalibrationOperationFailedMessage,
                                    MultilingualResources.AppResources.Ok);
                        IsNextEnabled = true;
                        return;
                    }

                    if (await _calibrationManagerService.CalibrationService.TryLaunchCalibration(AutomaticCalibrationMode.LightsOn))
                    {
                        await _navigationService.NavigateToModalAsync<MeasurementsTakenViewModel>(new Dictionary<string, object>
                        {
                            { "CalibrationProgression", true }
                        });
                    }
                    else
                    {
                        _dialogService.ShowWarningMessage(MultilingualResources.AppResources.OperationFailed,
                                    MultilingualResources.AppResources.CalibrationOperationFailedMessage, 
                                    MultilingualResources.AppResources.Ok);
                        IsNextEnabled = true;
                        return;
                    }

                    // The laser is turned back on only after the lights-on calibration has been
                    // launched successfully.
                    SendLaserMessage(Laser.LaserOn);
                    
                    break;

            }

            // Reached only when the current step succeeded or needed no device work. The base
            // class then moves to the next page.
            base.Next(obj);

            IsNextEnabled = true;
        }

        /// <summary>
        /// Going back from page 1 turns the laser off. Going back from page 3 turns it on, matching
        /// the state after the scan in Next. Other positions send no laser message before stepping
        /// back.
        /// </summary>
        protected override void Previous(object obj)
        {
            switch(Position)
            {
                case 1:
                    SendLaserMessage(Laser.LaserOff);
                    break;

                case 3:
                    SendLaserMessage(Laser.LaserOn);
                    break;
            }

            base.Previous(obj);
        }

        private void OnAutomaticCalibrationGoBackStepMessageReceived(MeasurementsTakenViewModel message)
        {
            // The message content is ignored; the step back goes through PreviousCmd, as if the
            // user had pressed the Previous button.
            PreviousCmd.Execute(null);
        }
    }
}
