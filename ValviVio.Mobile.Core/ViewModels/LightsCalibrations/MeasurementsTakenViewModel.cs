/*
 * Shows the outcome of a single light measurement in a modal and offers OK, relaunch and
 * see-results actions. OnNavigatedTo reads optional flags from a dictionary, then fills the label,
 * value and result image from the calibration manager's current service, which must be set before
 * this modal opens. Depending on the flags and the service type, either the OK button or the
 * results button is shown. The commands close the modal and, depending on which calibration view
 * model the navigation service reports as current and on its state, first switch the laser off or
 * send the on command to the device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class MeasurementsTakenViewModel : ViewModelBase
    {
        #region Attributes

        private readonly IResourceService _resourceService;
        private readonly INavigationService _navigationService;
        private readonly ICalibrationManagerService _calibrationManagerService;
        private readonly IMessagingService _messagingService;
        private Command _okCommand;
        private Command _relaunchMeasurementsCommand;
        private Command _seeResultsCommand;
        private string _resultImageFileName;
        private string _value;
        private string _lightsLabel;
        private bool _isOkButtonVisible;
        private bool _isResultButtonVisible;
        
        public MeasurementsTakenViewModel(INavigationService navigationService,
            ICalibrationManagerService calibrationManagerService, IMessagingService messagingService,
            IResourceService resourceService)
        {
            _resourceService = resourceService;
            _navigationService = navigationService;
            _calibrationManagerService = calibrationManagerService;
            _messagingService = messagingService;
            // Default when no progression flag arrives: only OK is shown.
            IsOkButtonVisible = true;
            Title = _resourceService.GetTranslationFromKey("MeasurementsTaken");
        }

        #endregion

        #region Properties

        public string ResultImageFileName
        {
            get => _resultImageFileName;
            set
            {
                SetProperty(ref _resultImageFileName, value, null, nameof(ResultImageFileName));
            }
        }
        
        public string Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value, null, nameof(Value));
            }
        }
        
        public string LightLabel
        {
            get => _lightsLabel;
            set
            {
                SetProperty(ref _lightsLabel, value, null, nameof(LightLabel));
            }
        }
        
        public bool IsOkButtonVisible
        {
            get => _isOkButtonVisible;
            set
            {
                SetProperty(ref _isOkButtonVisible, value, null, nameof(IsOkButtonVisible));
            }
        }
        
        public bool IsResultButtonVisible
        {
            get => _isResultButtonVisible;
            set
            {
                SetProperty(ref _isResultButtonVisible, value, null, nameof(IsResultButtonVisible));
            }
        }

        public bool IsManualCalibration { get; set; }

        #endregion
        
        #region Commands

        /// <summary>
        /// Commands are created on first access and then reused.
        /// </summary>
        public Command OkCommand => _okCommand ?? (_okCommand = new Command(async () => await CloseModal()));

        public Command RelaunchMeasurementsCommand => _relaunchMeasurementsCommand ??
                                                      (_relaunchMeasurementsCommand = new Command(RelaunchMeasurements));

        public Command SeeResultsCommand => _seeResultsCommand ??
                                            (_seeResultsCommand = new Command(async () => await SeeResults()));

        #endregion
        
        #region Overriden Methods

        /// <summary>
        /// Dictionary entries are optional, but when present their values must be bool, since the
        /// casts throw otherwise. For a NitooCalibrationService, the label follows the automatic
        /// mode and the image follows IsLuminosityLevelValid. For any other service, the image is
        /// always the check mark and the results button replaces OK regardless of the flags.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            if (navigationData != null)

            {
                if (navigationData is Dictionary<string, object> dicoNav)
                {
                    if (dicoNav.ContainsKey("CalibrationProgression"))
                    {
                        IsResultButtonVisible = (bool) dicoNav["CalibrationProgression"];
                        IsOkButtonVisible = !IsResultButtonVisible;
                    }

                    if (dicoNav.ContainsKey(nameof(IsManualCalibration)))
                    {
                        IsManualCalibration = (bool) dicoNav[nameof(IsManualCalibration)];
                    }
                }
            }

            if (_calibrationManagerService.CalibrationService is NitooCalibrationService)
            {
                LightLabel = _calibrationManagerService.CalibrationService.AutomaticCalibrationMode == AutomaticCalibrationMode.LightsOff
                    ? _resourceService.GetTranslationFromKey("LightsOffMeasurements")
                    : _resourceService.GetTranslationFromKey("LightsOnMeasurements");
                // Shows the service's last luminosity level in its default string form.
                Value = _calibrationManagerService.CalibrationService.LastLuminosityLevel.ToString();
                ResultImageFileName = _calibrationManagerService.CalibrationService.IsLuminosityLevelValid
                    ? "check.png"
                    : "failed.png";
            }
            else
            {
                LightLabel = MultilingualResources.AppResources.Measurement;
                Value = _calibrationManagerService.CalibrationService.LastLuminosityLevel.ToString();
                ResultImageFileName = "check.png";
                IsResultButtonVisible = true;
                IsOkButtonVisible = false;
            }
            return Task.FromResult(true);
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// In lights-off automatic mode, the device is told to switch on and the laser is turned
        /// off before closing. The device send is awaited first, so if it throws, the modal is not
        /// closed.
        /// </summary>
        private async Task CloseModal()
        {
            if (_calibrationManagerService.CalibrationService.AutomaticCalibrationMode.Equals(AutomaticCalibrationMode.LightsOff) && 
                _navigationService.GetCurrentViewModel() is AutomaticCalibrations.AutomaticCalibrationViewModel automaticCalibrationViewModel)
            { 
                await _calibrationManagerService.CalibrationService.SendOnToDevice();
                automaticCalibrationViewModel.SendLaserMessage(Laser.LaserOff);
            }
            await _navigationService.CloseModal();
        }

        /// <summary>
        /// Without the results button, a message asks the automatic calibration to go back one
        /// step. The laser goes off for a manual calibration, or for an automatic one only at
        /// Position 3. The modal close is started but not awaited.
        /// </summary>
        private void RelaunchMeasurements(object obj)
        {
            if (!IsResultButtonVisible)
            {
                _messagingService.Send(this, "AutomaticCalibrationGoStepBack");
            }
            if (_navigationService.GetCurrentViewModel() is ManualCalibrations.ManualCalibrationViewModel manualCalibrationViewModel)
            {
                manualCalibrationViewModel.SendLaserMessage(Laser.LaserOff);
            }
            if (_navigationService.GetCurrentViewModel() is AutomaticCalibrations.AutomaticCalibrationViewModel automaticCalibrationViewModel && 
                automaticCalibrationViewModel.Position == 3)
            {
                automaticCalibrationViewModel.SendLaserMessage(Laser.LaserOff);
            }
            _navigationService.CloseModal();
        }

        /// <summary>
        /// This modal is closed before the results modal is opened, so the results page opens over
        /// the calibration page rather than over this one.
        /// </summary>
        private async Task SeeResults()
        {
            await _navigationService.CloseModal();
            await _navigationService.NavigateToModalAsync<ResultsLightsCalibrationViewModel>(false);
        }
        #endregion
    }
}
