/*
 * Shows which device the calibration manager has detected, with its designation and a product
 * picture looked up by application key and reference. RefreshContent fills the page on navigation
 * and again after Redetect rescans. Close unwinds the calibration flow: it steps the wizard back
 * when no device was found, switches a Nitoo device off, closes the modal, and in a non-automatic
 * CP flow checks the set point and may open the results modal.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Services.LightCab;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations
{
    public class CalibrationDeviceFoundViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly ICalibrationManagerService _calibrationManagerService;
        private readonly IFileExplorerService _fileExplorerService;
        private readonly IResourceService _resourceService;

        private string _designation;
        private ImageSource _productPicture;
        private bool _havePicture;

        public CalibrationDeviceFoundViewModel(INavigationService navigationService, ICalibrationManagerService calibrationManagerService, IFileExplorerService fileExplorerService, IResourceService resourceService)
        {
            _resourceService = resourceService;
            // The title is upper-cased after translation.
            Title = _resourceService.GetTranslationFromKey(nameof(AppResources.DeviceFound)).ToUpper();
            _navigationService = navigationService;

            CloseCmd = new Command(async () => await Close());
            RedetectCmd = new Command(async () => await Redetect());

            _calibrationManagerService = calibrationManagerService;
            _fileExplorerService = fileExplorerService;
        }

        public string Designation
        {
            get => _designation;
            set => SetProperty(ref _designation, value);
        }

        public ImageSource ProductPicture
        {
            get => _productPicture;
            set => SetProperty(ref _productPicture, value);
        }

        public Command CloseCmd { get; set; }
        public Command RedetectCmd { get; set; }
        public bool HavePicture
        {
            get => _havePicture;
            set => SetProperty(ref _havePicture, value);
        }

        public override async Task OnNavigatedTo(object navigationData)
        {
            await RefreshContent();
        }

        /// <summary>
        /// Sets the "no device" text and hides the picture before the try. If the service is null
        /// or any call throws, the page keeps that state, or whatever was set before the failure.
        /// </summary>
        private async Task RefreshContent()
        {
            Designation = _resourceService.GetTranslationFromKey(nameof(AppResources.NoDeviceFound));
            HavePicture = false;

            try
            {
                if (_calibrationManagerService.CalibrationService == null) return;
                
                Designation = await _calibrationManagerService.CalibrationService.GetDesignationProduct();
                // The key is the application key, upper-cased, then an underscore and the
                // reference; for a key named IrCP that gives "IRCP_" followed by the reference.
                var keyReference = _calibrationManagerService.CalibrationService.CurrentApplicationKey.ToString().ToUpper() + "_" + _calibrationManagerService.CalibrationService.Reference;

                // A GIF is preferred; a PNG is searched only when no GIF is found.
                var fileInfo = _fileExplorerService.SearchFile(new []{ keyReference, AppResources.GifExtension });
                if (fileInfo != null)
                {
                    ProductPicture = ImageSource.FromFile(fileInfo.FullName);
                }
                else
                {
                    fileInfo = _fileExplorerService.SearchFile(new[] { keyReference, AppResources.PngExtension });
                    // With no PNG either, the image source is built from a null path and
                    // HavePicture is set to false below.
                    ProductPicture = ImageSource.FromFile(fileInfo?.FullName);
                }

                HavePicture = fileInfo != null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                HavePicture = false;
            }
        }

        /// <summary>
        /// The finally block refreshes the page whether the scan succeeds or throws.
        /// </summary>
        private async Task Redetect()
        {
            try
            {
                await _calibrationManagerService.ScanDevice();
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                await RefreshContent();
            }
        }

        /// <summary>
        /// The order matters. The step back and the device-off message go out before the modal
        /// closes, and the set-point check runs after it, against the page that is current at that
        /// point.
        /// </summary>
        private async Task Close()
        {
            // With no device found, the calibration page underneath is moved back one page, if it
            // is a calibration wizard.
            if (_calibrationManagerService.CalibrationService == null && _navigationService.GetCurrentViewModel() is CalibrationViewModelBase)
            {
                (_navigationService.GetCurrentViewModel() as CalibrationViewModelBase).PreviousCmd.Execute(null);
            }
            if (_calibrationManagerService.CalibrationService != null && _calibrationManagerService.CalibrationService is NitooCalibrationService)
            {
                await _calibrationManagerService.CalibrationService.SendOffToDevice();
            }

            await _navigationService.CloseModal();

            // Runs only when IsAuto is false; both CP wizards set IsAuto to true on navigation.
            if(_calibrationManagerService.CalibrationService is CPCalibrationService && !_calibrationManagerService.IsAuto)
            {
                // The result is not used here; the call is awaited before GetResult is checked.
                await (_calibrationManagerService.CalibrationService as CPCalibrationService).ReadDaylightSetPoint();
                // A calibration result already TooMuch moves the page back one step and opens the
                // results modal.
                if (_calibrationManagerService.CalibrationService.GetResult().Equals(CalibrationResult.TooMuch))
                {
                    (_navigationService.GetCurrentViewModel() as CalibrationViewModelBase).PreviousCmd.Execute(null);
                    await _navigationService.NavigateToModalAsync<ResultsLightsCalibrationViewModel>(false);
                }
            }
        }
    }
}
