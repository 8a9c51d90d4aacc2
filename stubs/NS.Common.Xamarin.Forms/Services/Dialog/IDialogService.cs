// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): the app's dialogs.
using System.Threading.Tasks;

namespace NS.Common.Xamarin.Forms.Services.Dialog
{
    public interface IDialogService
    {
        Task ShowMessageAsync(string title, string message, string ok);

        /// <summary>
        /// True when the user answers accept.
        /// </summary>
        Task<bool> ShowMessageAsync(string title, string message, string accept, string cancel);

        /// <summary>
        /// Shown without waiting for the answer.
        /// </summary>
        void ShowWarningMessage(string title, string message, string ok);

        void ShowBatterryMessage(string title, string message, string ok);
    }
}
