/*
 * Drives the screen that sends changed equipment parameters to the connected product and then
 * checks that they arrived. On navigation it loads the pending changes from the equipment
 * configuration service, in bulk or normal mode, keeps a second list for retries and, outside
 * E_Mobility, switches the laser on. LaunchUpload gets a disposable upload service from the
 * factory, checks product compliance, sends the list with progress reporting, and lets
 * VerifyTransferCompleted decide success by re-reading what is still pending. The view binds to
 * the flags and message strings, which UploadStarted and UploadFinished set around each attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.Qualification;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Core.Services.UploadConfigurationServices;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public class UploadConfigurationViewModel : ViewModelBase
    {
        private readonly IEquipmentConfigurationService _equipmentConfigurationService;
        private readonly INavigationService _navigationService;
        private readonly IBleMessagingService _bleMessagingService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;
        private readonly IUploadConfigurationServiceFactory _uploadConfigurationServiceFactory;
        private readonly IIrPowerService _irPowerService;

        private bool _isUploading;
        private bool _isFailed;
        private bool _isNotUploading;
        private bool _isBulkUploadMode;
        private bool _showUploadModifications;

        private List<Parameter> _changedParameter;
        /// <summary>
        /// Copy of the list sent by the latest attempt; TransferAgainCmd puts it back into
        /// _changedParameter so a retry resends the whole set, not just what is still pending.
        /// </summary>
        private List<Parameter> _againParameter;

        private string _transferInProgress;
        private string _configFailed;
        /// <summary>
        /// Starts true and is reset to true on every attempt; only the outer catch in LaunchUpload
        /// sets it to false, so the failure detail hides only when an unexpected exception ends the
        /// upload.
        /// </summary>
        private bool _showFailDetail = true;
        private bool _isSucceed;

        /// <summary>
        /// Equipment configuration page found in the navigation stack; the verification callback
        /// calls its Refresh for each checked parameter.
        /// </summary>
        private EquipmentConfigurationViewModel _previous;
        private Command _uploadAllCommand;

        public UploadConfigurationViewModel(INavigationService navigationService,
                                            IEquipmentConfigurationService equipmentConfigurationService,
                                            IBleMessagingService bleMessagingService,
                                            IDialogService dialogService,
                                            IResourceService resourceService,
                                            IUploadConfigurationServiceFactory uploadConfigurationServiceFactory,
                                            IIrPowerService irPowerService)
        {
            
            _equipmentConfigurationService = equipmentConfigurationService;
            _navigationService = navigationService;
            _bleMessagingService = bleMessagingService;
            _dialogService = dialogService;
            _resourceService = resourceService;
            _uploadConfigurationServiceFactory = uploadConfigurationServiceFactory;
            _irPowerService = irPowerService;

            Upload = new Command(async () => await LaunchUpload());
            StopUpload = new Command(CancelUpload);
            GoBackCmd = new Command(async () => await GoBack());
            // _changedParameter holds only the still-pending parameters after a verification, so a
            // retry first restores the snapshot from the previous attempt and clears the success
            // state.
            TransferAgainCmd = new Command(async () =>
            {
                _changedParameter = _againParameter;
                IsSucceed = false;
                await LaunchUpload();
            });
            QualificationCmd = new Command(async () => await LaunchQualification());
            SeeParametersCmd = new Command(SeeParameters);

            // Initial idle state: not uploading and not failed, with the send message ready for
            // the first attempt.
            TransferInProgress = _resourceService.GetTranslationFromKey("UploadConfigSendParametersMessage");
            IsFailed = false;
            IsNotUploading = true;
            IsUploading = false;

            ComputeAssets();

            Title = _resourceService.GetTranslationFromKey("UploadConfig");

            // Each view model owns its own progress tracker, and the send and verification steps
            // report through it.
            ProgressBarService = new ProgressBarService();
        }

        public bool IsUploading
        {
            get => _isUploading;
            internal set => SetProperty(ref _isUploading, value);
        }

        public bool IsNotUploading
        {
            get => _isNotUploading;
            internal set => SetProperty(ref _isNotUploading, value);
        }

        public bool IsFailed
        {
            get => _isFailed;
            internal set => SetProperty(ref _isFailed, value);
        }

        public bool IsSucceed
        {
            get => _isSucceed;
            internal set => SetProperty(ref _isSucceed, value);
        }

        public string TransferInProgress
        {
            get => _transferInProgress;
            internal set => SetProperty(ref _transferInProgress, value);
        }

        public ProgressBarService ProgressBarService { get; private set; }

        public string ConfigFailed
        {
            get => _configFailed;
            internal set => SetProperty(ref _configFailed, value);
        }

        public bool ShowFailDetail
        {
            get => _showFailDetail;
            internal set => SetProperty(ref _showFailDetail, value);
        }

        public FormattedString UploadPic { get; set; }

        public bool ShowUploadModifications
        {
            get => _showUploadModifications; 
            set => SetProperty(ref _showUploadModifications, value); 
        } 
        public bool IsTest => false;

        public Command Upload { get; }

        public Command UploadAll => _uploadAllCommand ?? (_uploadAllCommand = new Command(async () => LaunchGlobalUpload()));

        public Command StopUpload { get; }

        public Command GoBackCmd { get; }

        public Command TransferAgainCmd { get; }

        public Command CloseCmd { get; }

        public Command QualificationCmd { get; }

        public Command SeeParametersCmd { get; }

        public override Task OnNavigatedTo(object navigationData)
        {
            // BulkUploadMode is optional; when absent, the mode stays as it was (false for a new
            // instance).
            if (navigationData is Dictionary<string, object> data && data.ContainsKey("BulkUploadMode"))
            {
                _isBulkUploadMode = (bool)data["BulkUploadMode"];
            }

            if (_equipmentConfigurationService.CurrentApplicationKey != ApplicationKey.E_Mobility)
            {
                _bleMessagingService.SendLaserMessage(Laser.LaserOn, false);
            }
            
            // Both lists are filled from the same query, one to send and one to keep for a retry.
            _equipmentConfigurationService.GetCountChange(out _changedParameter, _isBulkUploadMode);
            _equipmentConfigurationService.GetCountChange(out _againParameter, _isBulkUploadMode);
            _previous = _navigationService.GetViewModels().Find(d => d is EquipmentConfigurationViewModel) as EquipmentConfigurationViewModel;

            // The modifications list is offered only in normal mode and only when at least one
            // parameter changed.
            ShowUploadModifications = !_isBulkUploadMode && _changedParameter.Count != 0;
          
            return Task.FromResult(true);
        }

        private async Task LaunchUpload()
        {
            // Must run before the send: it takes the retry snapshot while _changedParameter still
            // holds the full list.
            UploadStarted();
            ShowFailDetail = true;
            try
            {
                // The using block disposes the upload service whether the attempt succeeds,
                // returns early or throws.
                using (var uploadService = await _uploadConfigurationServiceFactory.Make(_equipmentConfigurationService.CurrentApplicationKey, _isBulkUploadMode))
                {
                    try
                    {
                        // A non-empty message means the product failed the compliance check. The
                        // early return skips both sending and the final UploadFinished call,
                        // because the message path already runs UploadFinished itself.
                        var verificationErrorMessage = await uploadService.VerifyProductIsCompliant(_isBulkUploadMode);
                        if (!string.IsNullOrEmpty(verificationErrorMessage))
                        {
                            await UploadFinished(verificationErrorMessage);
                            return;
                        }

                        TransferInProgress = _resourceService.GetTranslationFromKey("UploadConfigSendParametersMessage");
                        await uploadService.SendChangedParameters(_changedParameter, ProgressBarService);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }

                    TransferInProgress = _resourceService.GetTranslationFromKey("UploadConfigCheckParameter");
                    IsSucceed = await VerifyTransferCompleted(uploadService);
                    if (IsSucceed)
                    {
                        // Success clears the factory-mode flag on the configuration service.
                        _equipmentConfigurationService.IsFromFactoryMode = false;
                    }
                    else
                    {
                        IsFailed = true;
                    }
                }
            }
            catch (Exception )
            {
                IsSucceed = false;
                IsFailed = true;
                ShowFailDetail = false;
            }

            await UploadFinished();
        }

        /// <summary>
        /// Common end of an attempt. With a compliance message it shows the dialog, restores IR
        /// power outside E_Mobility and marks the attempt failed; in every case it rebuilds the
        /// upload picture and clears IsUploading.
        /// </summary>
        private async Task UploadFinished(string complianceErrorMessage = "")
        {
            if (!string.IsNullOrEmpty(complianceErrorMessage))
            {
                await _dialogService.ShowMessageAsync(
                    _resourceService.GetTranslationFromKey("UploadError"),
                    complianceErrorMessage,
                    _resourceService.GetTranslationFromKey("Ok"));

                if (_equipmentConfigurationService.CurrentApplicationKey != ApplicationKey.E_Mobility)
                {
                    await _irPowerService.UpIRPower();
                }
                IsFailed = true;
            }

            ComputeAssets();

            IsUploading = false;
        }

        private void UploadStarted()
        {
            IsFailed = false;
            IsNotUploading = false;
            IsUploading = true;
            _againParameter = _changedParameter.ToArray().ToList();
        }

        /// <summary>
        /// Switches this view to bulk mode once, reloading the pending list with the bulk flag. It
        /// then runs the normal Upload command, so this and every later attempt from this view use
        /// bulk mode.
        /// </summary>
        private void LaunchGlobalUpload()
        {
            if (!_isBulkUploadMode)
            {
                _isBulkUploadMode = true;
                _equipmentConfigurationService.GetCountChange(out _changedParameter, _isBulkUploadMode);
            }

            Upload.Execute(null);
        }

        private async Task LaunchQualification()
        {
            await _navigationService.NavigateToAsync<CommunicationQualificationViewModel>(false);
        }

        /// <summary>
        /// Returns true only when no non-bulk change is left pending and the service reported no
        /// error. Example: after an error-free check with 3 changes left, ConfigFailed becomes "3 "
        /// plus the plural warning; with 1 left it uses the singular warning.
        /// </summary>
        private async Task<bool> VerifyTransferCompleted(IUploadConfigurationService uploadService)
        {
            ProgressBarService.Setup(1);
            await AwaitForTargetLatency();
            // Callback runs for each verified parameter so the configuration page shows the
            // updated values.
            var error = await uploadService.VerifyTransferCompleted(_changedParameter, ProgressBarService, param =>
                {
                    _previous.Refresh(param);
                }
            );
            // This call also replaces _changedParameter with the parameters still pending, which
            // the count message below and a later UploadAll rely on.
            if (_equipmentConfigurationService.GetCountChange(out _changedParameter, false) == 0 && !error)
            {
                return true;
            }

            if (error)
            {
                ConfigFailed = _resourceService.GetTranslationFromKey("UploadParametersCheckingFailed");
                return false;
            }

            ConfigFailed = _changedParameter.Count > 1 ? 
                $"{_changedParameter.Count} {_resourceService.GetTranslationFromKey("UploadParametersWarning")}" : 
                $"{_changedParameter.Count} {_resourceService.GetTranslationFromKey("UploadParameterWarning")}";

            return false;
        }

        private async Task AwaitForTargetLatency()
        {
            // Waits a fixed 400 ms before the read-back starts.
            await Task.Delay(400);
        }

        private void CancelUpload(object obj)
        {
            // Only clears the IsUploading flag the view binds to.
            IsUploading = false;
        }

        private async Task GoBack()
        {
            // Outside E_Mobility, the IR power setting is restored before leaving the page.
            if (_equipmentConfigurationService.CurrentApplicationKey != ApplicationKey.E_Mobility)
            {
                await _irPowerService.RetrieveIRPower();
            }
            await _navigationService.GoBack();
        }

        private void SeeParameters()
        {
            // Shows a freshly queried non-bulk list, not the one held for upload or retry.
            _equipmentConfigurationService.GetCountChange(out var modifiedParameter, false);
            _navigationService.NavigateToModalAsync<UnuploadParametersViewModel>(modifiedParameter, false);
        }

        private void ComputeAssets()
        {
            // The glyph is drawn from the icon font at size 100.
            UploadPic = FormattedText.ImageWithText(100, '\uE91D', "calberixV1");
            
            // UploadPic's setter does not raise change notification, so the binding is refreshed
            // explicitly after each rebuild.
            OnPropertyChanged(nameof(UploadPic));
        }

    }
}
