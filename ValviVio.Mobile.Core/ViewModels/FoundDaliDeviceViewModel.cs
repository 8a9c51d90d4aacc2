/*
 * Shows the device found by a DALI detection, with its designation and a product picture, and
 * routes on to the master or slave home screen. The designation arrives as navigation data from
 * HomeDaliViewModel. RefreshPicture then reads the current product from IDaliService to decide
 * whether it is DALI and, if so, loads a GIF or PNG picture found by IFileExplorerService.
 * RedetectCmd repeats the master query in place and refreshes the same properties, while NextCmd
 * picks the next screen from the product's IsMaster flag.
 */
namespace ValviVio.Mobile.Core.ViewModels
{
    using ValviVio.Mobile.Core.Views;
    using ValviVio.Mobile.Services.Services;
    using ValviVio.Mobile.Services.Services.Dali;
    using ValviVio.Mobile.Services.Services.FileExplorer;

    using NS.Common.Xamarin.Forms.Services.Navigation;
    using NS.Common.Xamarin.Forms.ViewModels;

    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class FoundDaliDeviceViewModel : ViewModelBase
    {
        #region Fields
        private readonly IFileExplorerService _fileExplorerService;
        private readonly INavigationService _navigationService;
        private readonly IResourceService _resourceService;
        private readonly IDaliService _daliService;

        private string _designation;
        private ImageSource _productPicture;
        private bool _isDali;
        #endregion

        #region Constructors
        public FoundDaliDeviceViewModel(INavigationService navigationService, IResourceService resourceService,
                                        IDaliService daliService,
                                        IFileExplorerService fileExplorerService)
        {
            _fileExplorerService = fileExplorerService;
            _navigationService = navigationService;
            _resourceService = resourceService;
            _daliService = daliService;

            Title = _resourceService.GetTranslationFromKey("DeviceFound");

            NextCmd = new Command(async () => await GoTo());
            RedetectCmd = new Command(async () => await Redetect());
        }
        #endregion

        #region Properties

        public ICommand NextCmd { get; }

        public ICommand RedetectCmd { get; }

        public string Designation
        {
            get { return _designation; }
            set { SetProperty(ref _designation, value); }
        }

        public bool IsDali
        {
            get { return _isDali; }
            set { SetProperty(ref _isDali, value); }
        }

        public ImageSource ProductPicture
        {
            get { return _productPicture; }
            set { SetProperty(ref _productPicture, value); }
        }
        #endregion

        #region INavigable Methods
        public override Task OnNavigatedTo(object navigationData)
        {
            // Navigation data that is not a string gives a null Designation through the as cast;
            // RefreshPicture may then overwrite it with the "NoDeviceFound" text when the product
            // is not DALI.
            Designation = navigationData as string;
            RefreshPicture();

            return Task.FromResult(true);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Redetect device 
        /// </summary>
        /// <returns>Task</returns>
        private async Task Redetect()
        {
            await ComputeView();
        }

        /// <summary>
        /// Go to corresponding screen
        /// </summary>
        /// <returns>Task</returns>
        private async Task GoTo()
        {
            // The branch reads the service's current product, so it follows whatever the last
            // detection left there, not the Designation text shown.
            if (_daliService.CurrentProduct.IsMaster)
            {
                await _navigationService.NavigateToAsync<MasterDaliHomeViewModel>(false);
            }
            else
            {
                await _navigationService.NavigateToAsync<SlaveDaliHomeViewModel>(false);
            }

            // The stack trim runs after the new home page has been pushed, starting at
            // HomeDaliViewModel's entry.
            _navigationService.RemoveStackRangeFromIndex(typeof(HomeDaliViewModel), false);
        }

        /// <summary>
        /// Launch the master interrogation
        /// </summary>
        /// <returns>Task</returns>
        private async Task ComputeView()
        {
            IsBusy = true;

            // Designation is replaced with the new query result before RefreshPicture reads the
            // product state, so a non-DALI result still ends with the "NoDeviceFound" text.
            Designation = await _daliService.GetMasterCommunication();

            IsBusy = false;

            RefreshPicture();
        }

        private void RefreshPicture()
        {
            IsDali = _daliService.CurrentProduct.IsDali;

            if (IsDali)
            {
                // The base name is the upper-cased application key, an underscore, then the
                // product reference; for example key text "ab" and reference 1234 give "AB_1234".
                var base_name = _daliService.CurrentApplicationKey.ToString().ToUpper() + "_" + _daliService.CurrentProductReference;

                var imageFile = _fileExplorerService.SearchFile(base_name, MultilingualResources.AppResources.GifExtension);

                if (imageFile != null)
                {
                    // A GIF match wins; the PNG search runs only when no GIF is found.
                    ProductPicture = ImageSource.FromFile(imageFile.FullName);
                }
                else
                {
                    imageFile = _fileExplorerService.SearchFile(base_name, MultilingualResources.AppResources.PngExtension);
                    // With no PNG either, imageFile is null and the null-conditional passes a null
                    // file name to ImageSource.FromFile.
                    ProductPicture = ImageSource.FromFile(imageFile?.FullName);
                }
            }
            else
            {
                Designation = _resourceService.GetTranslationFromKey("NoDeviceFound");
                ProductPicture = null;
            }
        }
        #endregion
    }
}
