// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): alerts on the page the user sees.
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.Services.Navigation;

namespace NS.Common.Xamarin.Forms.Services.Dialog
{
    public class DialogService : IDialogService
    {
        public Task ShowMessageAsync(string title, string message, string ok) =>
            MasterDetailNavigationService.VisiblePage.DisplayAlert(title, message, ok);

        public Task<bool> ShowMessageAsync(string title, string message, string accept, string cancel) =>
            MasterDetailNavigationService.VisiblePage.DisplayAlert(title, message, accept, cancel);

        public void ShowWarningMessage(string title, string message, string ok) => _ = ShowMessageAsync(title, message, ok);

        public void ShowBatterryMessage(string title, string message, string ok) => _ = ShowMessageAsync(title, message, ok);
    }
}
