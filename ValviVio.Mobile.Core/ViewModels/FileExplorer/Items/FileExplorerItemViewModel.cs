/*
 * Base for every file explorer row. It holds a display name, a selection flag and a link back to
 * the owning FileExplorerViewModel. Its check command toggles the selection and then asks that
 * view model to recheck selections.
 */
using Acr.UserDialogs;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Models;
using ValviVio.Mobile.Services.Services;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.FileExplorer.Items
{
    public abstract class FileExplorerItemViewModel: ViewModelBase
    {

        private string _name;
        private bool _isSelected;
        /// <summary>
        /// Both Check and the parent's CheckSelected rely on this; a row built with a null view
        /// model fails when checked.
        /// </summary>
        private FileExplorerViewModel _viewModel;
        

        protected FileExplorerItemViewModel(FileExplorerViewModel viewModel)
        {
            // Every row gets the same check icon glyph at size 20.
            CheckPic = FormattedText.ImageWithText(20, '\ue92c', "calberixV1", 0, string.Empty);
            ViewModel = viewModel;
            CheckCmd = new Command(Check);
        }

        
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set { SetProperty(ref _isSelected, value); }
        }

        public FileExplorerViewModel ViewModel
        {
            get => _viewModel;
            set => SetProperty(ref _viewModel, value);
        }


     
        public FormattedString CheckPic { get; set; }

        public Command CheckCmd { get; set; }

        public FormattedString Formattedtext { get; }
        
        /// <summary>
        /// Completes at once; rows need no navigation work.
        /// </summary>
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
     
        private void Check(object obj)
        {
            // The flag is flipped before the parent is told, so CheckSelected sees the new state.
            IsSelected = !IsSelected;
            ViewModel.CheckSelected();
        }
    }
}
