/*
 * Drives a six-page wizard that updates a gateway's firmware over BLE from the newest bin file.
 * The constructor finds the bin file and builds the page list. CancelCmd and UploadCmd move
 * _currentStep back and forward, and SetStep copies the chosen page onto the bound properties.
 * Reaching the upload page starts Scan, which connects to a device found with the "OTA" filter.
 * Upload then writes the file in 16-byte blocks while a one-second timer copies the service's
 * progress to the bar and moves to the finish page. A failed scan, connection or write opens a
 * retry-or-cancel dialog.
 */
using System;
using System.Collections.Generic;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.Ble.Bootloader;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.IO;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Core.Services;
using System.Linq;

namespace ValviVio.Mobile.Core.ViewModels.Bootloader
{
    /// <summary>
    /// Display settings for one wizard page; SetStep copies every property onto the view model's
    /// bound properties of the same names.
    /// </summary>
    public class BootloaderStep
    {
        public string StepText { get; set; }
        public bool IsStep { get; set; }
        public string Description { get; set; }
        public bool IsUpload { get; set; }
        public string ImageSource { get; set; }
        public bool HavePicture { get; set; }
        public string ActionText { get; set; }
        public bool CanBack { get; set; }
        public bool CanForward { get; set; }

    }

    public class BootloaderViewModel : ViewModelBase
    {

        private readonly IResourceService _resourceService;
        private readonly INavigationService _navigationService;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBootloaderService _bootloaderService;
        private readonly IFileExplorerService _fileExplorerService;
        private readonly IDialogService _dialiogService;
        private readonly IBleService _bleService;
        private readonly IPlatformSpecificService _platformSpecificService;

        /// <summary>
        /// Six pages in a fixed order, indexed by _currentStep: 0 shows the firmware version, 1 to
        /// 3 are instructions, 4 is the only page with IsUpload set, and 5 is the finish page. The
        /// list also serves as the lock shared by Upload and the timer.
        /// </summary>
        private readonly List<BootloaderStep> _bootloaderSteps;

        private string _stepText;
        private string _description;
        private bool _isStep;
        private double _progressBarValue;
        private bool _isUpload;
        private string _imageSource;
        private bool _havePicture;
        private bool _canBack;
        private bool _canForward;
        private string _actionText;

        /// <summary>
        /// Translated "Close" text; Next compares ActionText with it to know that the finish page
        /// is showing.
        /// </summary>
        private string _close;

        /// <summary>
        /// Index of the page shown; it starts at 0 and stays within 0 and the last index through
        /// the bounds checks in Next and Previous.
        /// </summary>
        private int _currentStep;

        public BootloaderViewModel(IBleAdapter bleAdapter, IBootloaderService bootloaderService,
            IFileExplorerService fileExplorerService, INavigationService navigationService, IDialogService dialogService,IBleService bleService,IPlatformSpecificService platformSpecificService,IResourceService resourceService)
        {
            _resourceService = resourceService;
            _navigationService = navigationService;
            _bleAdapter = bleAdapter;
            _bootloaderService = bootloaderService;
            _fileExplorerService = fileExplorerService;
            _dialiogService = dialogService;
            _bleService = bleService;
            _platformSpecificService = platformSpecificService;

            // _binFile.Name is read immediately, so a bin file must exist when the view model is
            // built. Upload later reads the same file.
            _binFile = _fileExplorerService.SearchLastBin();
            // For example, "flash_1_5_0.bin" becomes "1.5.0" and is appended to the translated
            // label with no separator added.
            var firmwareVersion = _resourceService.GetTranslationFromKey("FirmwareVersion")+_binFile.Name.Replace(".bin",string.Empty).Replace("flash_",string.Empty).Replace("_", ".");

            CancelCmd = new Command(Previous);
            UploadCmd = new Command(Next);

            _close = _resourceService.GetTranslationFromKey("Close");

            // Page 4 has both navigation flags off, so the user cannot leave it during the upload.
            // Only the code paths in Upload, OnTimedEvent and ShowMessageError move off it.
            _bootloaderSteps = new List<BootloaderStep>
            {
                new BootloaderStep
                {
                    ActionText = _resourceService.GetTranslationFromKey("Next"),
                    CanBack = true,
                    CanForward = true,
                    Description = _resourceService.GetTranslationFromKey("BootloaderStep0"),
                    HavePicture = false,
                    ImageSource = null,
                    IsStep = true,
                    IsUpload = false,
                    StepText = firmwareVersion
                },

                new BootloaderStep
                {
                    ActionText = _resourceService.GetTranslationFromKey("Next"),
                    CanBack = true,
                    CanForward = true,
                    Description = _resourceService.GetTranslationFromKey("BootloaderStep1"),
                    HavePicture = true,
                    ImageSource = "BootloaderStep1.png",
                    IsStep = true,
                    IsUpload = false,
                    StepText = _resourceService.GetTranslationFromKey("Step")+ " "+"1/4"
                },
                new BootloaderStep
                {
                    ActionText = _resourceService.GetTranslationFromKey("Next"),
                    CanBack = true,
                    CanForward = true,
                    Description = _resourceService.GetTranslationFromKey("BootloaderStep2"),
                    HavePicture = true,
                    ImageSource = "BootloaderStep2.png",
                    IsStep = true,
                    IsUpload = false,
                    StepText =  _resourceService.GetTranslationFromKey("Step")+ " " + "2/4",
                },
                new BootloaderStep
                {
                    ActionText = _resourceService.GetTranslationFromKey("Next"),
                    CanBack = true,
                    CanForward = true,
                    Description = _resourceService.GetTranslationFromKey("BootloaderStep3"),
                    HavePicture = true,
                    ImageSource = "BootloaderStep3.gif",
                    IsStep = true,
                    IsUpload = false,
                    StepText =  _resourceService.GetTranslationFromKey("Step")+ " " + "3/4",
                },
                new BootloaderStep
                {
                    ActionText = _resourceService.GetTranslationFromKey("Next"),
                    CanBack = false,
                    CanForward = false,
                    Description = _resourceService.GetTranslationFromKey("BootloaderStep4"),
                    HavePicture = false,
                    ImageSource = null,
                    IsStep = true,
                    IsUpload = true,
                    StepText = _resourceService.GetTranslationFromKey("Step")+ " " + "4/4",
                },
                new BootloaderStep
                {
                    ActionText = _close,
                    CanBack = false,
                    CanForward = true,
                    Description = _resourceService.GetTranslationFromKey("BootloaderFinish"),
                    HavePicture = true,
                    ImageSource = "Well_Calibrated.png",
                    IsStep = false,
                    IsUpload = false,
                    StepText = null
                }
            };

        }

        public Command CancelCmd { get; }
        public Command UploadCmd { get; }

        public string StepText
        {
            get => _stepText;
            set => SetProperty(ref _stepText, value);
        }

        public bool IsStep
        {
            get => _isStep;
            set => SetProperty(ref _isStep, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// Set by Scan and by the timer. The timer only ever raises it, so it never drops below the
        /// 0.01 that Scan sets before the write begins.
        /// </summary>
        public double ProgressBarValue
        {
            get => _progressBarValue;
            set => SetProperty(ref _progressBarValue, value);
        }

        public bool IsUpload
        {
            get => _isUpload;
            set => SetProperty(ref _isUpload, value);
        }

        public string ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        public bool HavePicture
        {
            get => _havePicture;
            set => SetProperty(ref _havePicture, value);
        }

        public string ActionText
        {
            get => _actionText;
            set => SetProperty(ref _actionText, value);
        }

        public bool CanBack
        {
            get => _canBack;
            set => SetProperty(ref _canBack, value);
        }

        public bool CanForward
        {
            get => _canForward;
            set => SetProperty(ref _canForward, value);
        }

        /// <summary>
        /// Drops any current BLE connection and stops the adapter before the wizard starts.
        /// LockScreenActive is matched by UnlockScreenActive when the wizard closes through Next on
        /// the finish page or through Previous at page 0.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            _bleService.DisconnectSilent();
            _bleAdapter.Stop();
            SetStep(_bootloaderSteps[0]);

            _platformSpecificService.LockScreenActive();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns before any scan finishes, because Scan is started without being awaited.
        /// </summary>
        private void SetStep(BootloaderStep bootloaderStep)
        {
            StepText = bootloaderStep.StepText;
            IsStep = bootloaderStep.IsStep;
            Description = bootloaderStep.Description;
            IsUpload = bootloaderStep.IsUpload;
            ImageSource = bootloaderStep.ImageSource;
            HavePicture = bootloaderStep.HavePicture;
            ActionText = bootloaderStep.ActionText;
            CanBack = bootloaderStep.CanBack;
            CanForward = bootloaderStep.CanForward;

            if (IsUpload)
            {
                Scan();
            }
        }


        /// <summary>
        /// On the last page the index no longer advances. The ActionText check then runs on the
        /// page just shown, so a press on the finish page closes the wizard.
        /// </summary>
        private void Next(object obj)
        {
            if(_currentStep < _bootloaderSteps.Count-1)
            {
                _currentStep++;
                SetStep(_bootloaderSteps[_currentStep]);
            }

            if(ActionText.Equals(_close))
            {
                // Any exception from UnlockScreenActive is caught and only logged, so navigation
                // away still happens.
                try
                {
                    _platformSpecificService.UnlockScreenActive();
                }
                catch (Exception e)
                {
                    Console.WriteLine("Impossible sur certains téléphone");
                }
                
                
                
                // Runs on the main thread: it opens ConnectionViewModel and then closes the modal
                // wizard.
                Device.BeginInvokeOnMainThread(async () => {
                    await _navigationService.NavigateToAsync<ConnectionViewModel>(true);
                    await _navigationService.CloseModal();
                });
                
            }
        }

        /// <summary>
        /// Stepping back onto page 0 also closes the wizard. For example, from page 1 one press
        /// sets _currentStep to 0, shows page 0, then unlocks the screen and closes the modal.
        /// </summary>
        private void Previous(object obj)
        {
            if(_currentStep > 0)
            {
                _currentStep--;
                SetStep(_bootloaderSteps[_currentStep]);
            }
            

            if(_currentStep == 0)
            {
                _platformSpecificService.UnlockScreenActive();
                _navigationService.CloseModal();
            }
        }

        /// <summary>
        /// Connects to the first device the adapter returns. If no device is found or the
        /// connection fails, the error dialog opens, and it can call Scan again.
        /// </summary>
        private async Task Scan()
        {
            var devices = await _bleAdapter.Scan(null, new[] { "OTA" });
            if (devices.Count > 0)
            {
                bool isCompleted = await _bootloaderService.Connect(devices.First());
                if (isCompleted)
                {
                    // The bar is set above zero before the two-second pause, and Upload resets the
                    // service's progress to 0. The timer therefore leaves the bar at 0.01 until
                    // the service reports at least that much.
                    ProgressBarValue = 0.005;
                    await Task.Delay(2000);
                    ProgressBarValue = 0.01;
                    await Upload();
                }
                else
                {
                   await ShowMessageError();
                }
            }
            else
            {
                 await ShowMessageError();
            }
        }

        /// <summary>
        /// Retry starts a new scan while page 4 stays showing. Cancel steps back one page, which
        /// from the upload page returns to page 3, where the user can press Next to try again.
        /// </summary>
        private async Task ShowMessageError()
        {
            var result = await _dialiogService.ShowMessageAsync(_resourceService.GetTranslationFromKey("Warning"), _resourceService.GetTranslationFromKey("GatewayNotDetected"), _resourceService.GetTranslationFromKey("Retry"), _resourceService.GetTranslationFromKey("Cancel"));
            if (result)
            {
                await Scan();
            }
            else
            {
                _currentStep--;
                SetStep(_bootloaderSteps[_currentStep]);
            }
        }

        private async Task Upload()
        {


            Console.WriteLine("Start Upload");
            // The bytes come from the same file chosen in the constructor.
            var wholeBin = _fileExplorerService.ReadAllBytes(_binFile);


            var lstArray = new List<byte[]>();
            // Block count is the length divided by 16, rounded up; the last block is zero-padded.
            // For example, 1000 bytes give 63 blocks.
            var test = (wholeBin.Length + 15) / 16;
            for (int i = 0; i < test ; i++)
            {
                byte[] aryTest = new byte[16];
                // Math.Min copies a shorter tail for the last block. For 1000 bytes the last block
                // starts at 992, takes 8 bytes and leaves the other 8 as zero.
                Buffer.BlockCopy(wholeBin, i * 16, aryTest, 0, Math.Min(16, wholeBin.Length - i * 16));
                lstArray.Add(aryTest);
            }


            // The service is shared, so an earlier update's progress and end are cleared first.
            _bootloaderService.Progress = 0;
            _bootloaderService.IsFinished = false;
            // A new timer is created for each upload. It ticks every 1000 ms on a thread-pool
            // thread, which is why OnTimedEvent and the code after the write take the same lock.
            _aTimer=new System.Timers.Timer();
            _aTimer.Elapsed += OnTimedEvent;
            _aTimer.Interval = 1000;
            _aTimer.Enabled = true;
            _aTimer.Start();

            // The file's own length is passed to the service, so it can differ from the padded
            // block total; 1000 bytes of data are sent as 1008 bytes in blocks.
            var binLength = 0;
            if (_binFile != null && _binFile.Exists)
            {
                binLength = (int)_binFile.Length;
            }

            await Task.Delay(2000);

            var result = await _bootloaderService.WriteMemoryAsync(lstArray,binLength);
            // Stopped before a retry starts a timer of its own.
            _aTimer.Stop();
            if (result)
            {
                // The timer may have reached the finish step already.
                lock (_bootloaderSteps)
                {
                    // Once the finish page shows, IsUpload is false, so only the first of this
                    // path and the timer moves past page 4.
                    if (IsUpload)
                    {
                        _currentStep++;
                        SetStep(_bootloaderSteps[_currentStep]);
                    }
                }
            }
            else
            {
                await ShowMessageError();
            }

        }

        /// <summary>
        /// Replaced on every Upload call; OnTimedEvent stops whichever timer is stored here.
        /// </summary>
        private System.Timers.Timer _aTimer;
        /// <summary>
        /// Set once in the constructor and read by Upload.
        /// </summary>
        private FileInfo _binFile;

        /// <summary>
        /// Copies the service's progress to the bar only when it is not lower than the bar. For
        /// example, a report of 0.4 while the bar shows 0.5 is ignored. When the service reports
        /// that it has finished, the tick moves to the finish page and stops the timer.
        /// </summary>
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            if (_bootloaderService.Progress >= ProgressBarValue)
            {
                ProgressBarValue = _bootloaderService.Progress;
            }

            lock (_bootloaderSteps)
            {
                if (_bootloaderService.IsFinished && IsUpload)
                {
                    _currentStep++;
                    SetStep(_bootloaderSteps[_currentStep]);
                    _aTimer.Stop();
                }
            }
        }
    }
}
