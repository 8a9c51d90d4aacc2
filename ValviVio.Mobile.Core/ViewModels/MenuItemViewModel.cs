/*
 * Holds one menu entry, made of an icon source and the view model type it targets; navigating to
 * it loads nothing.
 */
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Core.ViewModels
{
    public class MenuItemViewModel : ViewModelBase
    {
        public string IconSource { get; set; }

        public Type TargetViewModelType { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }
    }
}
