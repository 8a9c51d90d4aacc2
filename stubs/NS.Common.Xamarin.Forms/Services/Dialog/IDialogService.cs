// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): the app's dialogs.
namespace NS.Common.Xamarin.Forms.Services.Dialog
{
    public interface IDialogService
    {
    }
}
