/*
 * Shows the equipment that was just identified. On arrival it switches the laser off, loads the
 * product designation, picks a GIF or PNG picture from the application key and the product
 * reference, and records whether the product configuration lists any tools. Every laser command
 * goes through the BLE messaging service, and a failure is only logged, so the screen keeps
 * working without it. The details command turns the laser on, except for the Volets application,
 * before opening the equipment configuration; coming back to this page turns the laser off again.
 * The tools command opens the tools list, the info command opens the documentation page, and the
 * close command passes control back to a modal scan screen.
 */
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;


namespace ValviVio.Mobile.Core.ViewModels
{
    public class DeviceFoundViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IEquipmentConfigurationService _equipmentService;
        private readonly IBleMessagingService _bleMessagingService;
        private readonly IFileExplorerService _fileExplorerService;

        private ImageSource _productPicture;
        private string _reference;

        private bool _haveTools;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="equipmentService"></param>
        /// <param name="fileExplorerService"></param>
        /// <param name="bleMessagingService"></param>
        /// <param name="resourceService"></param>
        public DeviceFoundViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentService, IFileExplorerService fileExplorerService, IBleMessagingService bleMessagingService, IResourceService resourceService)
        {
            _bleMessagingService = bleMessagingService;
            _fileExplorerService = fileExplorerService;
            Title = resourceService.GetTranslationFromKey("DeviceFound").ToUpper();

            _navigationService = navigationService;
            _equipmentService = equipmentService;

            Close = new Command(CloseView);
            Details = new Command(async () => { await SeeDetails(); });
            InfoIcon = FormattedText.ImageWithText(30, '\uE929', "calberixV1");

            InfoCmd = new Command(ShowInfo);
            ToolsCmd = new Command(async () => { await ShowTools(); });
        }

        /// <summary>
        /// Gets or sets the reference
        /// </summary>
        public string Reference
        {
            get => _reference;
            set => SetProperty(ref _reference, value);
        }

        /// <summary>
        /// Gets or sets the info icon
        /// </summary>
        public FormattedString InfoIcon { get; set; }

        /// <summary>
        /// Gets or sets the product picture
        /// </summary>
        public ImageSource ProductPicture
        {
            get => _productPicture;
            set => SetProperty(ref _productPicture, value);
        }

        /// <summary>
        /// Gets or sets the have tools
        /// </summary>
        public bool HaveTools
        {
            get => _haveTools;
            set => SetProperty(ref _haveTools, value);
        }

        /// <summary>
        /// Gets or sets the close
        /// </summary>
        public Command Close { get; set; }

        /// <summary>
        /// Gets or sets the info cmd
        /// </summary>
        public Command InfoCmd { get; set; }

        /// <summary>
        /// Gets or sets the tools cmd
        /// </summary>
        public Command ToolsCmd { get; set; }

        /// <summary>
        /// Gets or sets the details
        /// </summary>
        public Command Details { get; set; }

        /// <summary>
        /// On navigated to
        /// </summary>
        /// <param name="navigationData"> The navigation data</param>
        /// <returns> Nothing at the end</returns>
        public override async Task OnNavigatedTo(object navigationData)
        {
            try
            {
                // Switch the laser off on arrival. A failure is only written to the console, so
                // the product data below still loads.
                await _bleMessagingService.SendLaserMessage(Laser.LaserOff, false);
            }
            catch (Exception)
            {
                Console.WriteLine(@"Cannot send Laser cmd");
            }

            Reference = await _equipmentService.GetProductDesignation();

            // The picture is looked up by a name made of the upper-cased application key, an
            // underscore and the product reference. For the Volets key that gives "VOLETS_"
            // followed by the reference.
            string fileName = _equipmentService.CurrentApplicationKey.ToString().ToUpperInvariant() + "_" + _equipmentService.CurrentProductReference;

            // GIF is preferred, and the PNG search runs only when no GIF exists.
            var picture = _fileExplorerService.SearchFile(fileName, AppResources.GifExtension);

            if (picture != null)
            {
                ProductPicture = ImageSource.FromFile(picture.FullName);
            }
            else
            {
                picture = _fileExplorerService.SearchFile(fileName, AppResources.PngExtension);
                // If neither file is found, the null-conditional passes a null file name to
                // ImageSource.FromFile.
                ProductPicture = ImageSource.FromFile(picture?.FullName);
            }

            // This is true only when the product configuration lists at least one tool.
            // EquipmentToolsViewModel builds its list from the same Tools collection.
            HaveTools = _equipmentService.ProductSettings.ConfigurationProduct.Tools.Count > 0;
        }

        /// <summary>
        /// Runs when returning from a pushed page, such as the configuration opened by SeeDetails,
        /// which may have left the laser on. The laser is switched off before the base handling.
        /// </summary>
        public override async Task OnResumeAfterNavigationGoBack(object navigationData)
        {
            try
            {
                await _bleMessagingService.SendLaserMessage(Laser.LaserOff, false);
            }
            catch (Exception)
            {
                Console.WriteLine(@"Cannot send Laser cmd");
            }
            await base.OnResumeAfterNavigationGoBack(navigationData);
        }

        /// <summary>
        /// Sends laser off without awaiting it. Then, when the current modal view model is the scan
        /// screen, it re-runs that screen's OnNavigatedTo with no data. It does not pop any page
        /// itself.
        /// </summary>
        private void CloseView(object obj)
        {
            try
            {
                _bleMessagingService.SendLaserMessage(Laser.LaserOff, false);
            }
            catch (Exception)
            {
                Console.WriteLine(@"Cannot send Laser cmd");
            }
            if (_navigationService.GetCurrentModalViewModel() is ScanProductViewModel scanViewModel)
                scanViewModel.OnNavigatedTo(null);
        }

        private async Task SeeDetails()
        {
            try
            {
                // The laser is turned on for every application key except Volets. A failed send is
                // only logged, and navigation still happens.
                if (_equipmentService.CurrentApplicationKey != ApplicationKey.Volets)
                {
                    await _bleMessagingService.SendLaserMessage(Laser.LaserOn, false);
                }
            }
            catch (Exception)
            {
                Console.WriteLine(@"Cannot send Laser cmd");
            }

            await _navigationService.NavigateToAsync<EquipmentConfigurationViewModel>(false);
        }

        private void ShowInfo(object obj)
        {
            // Builds the documentation address from the configured base URL, a slash and the
            // equipment's DocRef, and hands it to the platform to open.
            Device.OpenUri(new Uri($"{AppResources.DocUrl}/{_equipmentService.DocRef}"));
        }

        private async Task ShowTools()
        {
            await _navigationService.NavigateToAsync<EquipmentToolsViewModel>(false);
        }
    }
}
