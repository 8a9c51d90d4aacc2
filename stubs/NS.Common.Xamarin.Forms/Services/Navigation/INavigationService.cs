// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): navigation by view model.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.ViewModels;

namespace NS.Common.Xamarin.Forms.Services.Navigation
{
    /// <summary>
    /// isRootNavigate/isRootPage: the new page replaces the stack it goes on. The "current" view
    /// model is the top of the main stack; modal pages sit above it.
    /// </summary>
    public interface INavigationService
    {
        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(bool isRootNavigate) where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object navigationData, bool isRootNavigate = false) where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object navigationData, bool isModal, bool isRootPage) where TViewModel : ViewModelBase;

        Task NavigateToAsync(Type viewModelType);

        Task NavigateToModalAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToModalAsync<TViewModel>(bool isRootNavigate) where TViewModel : ViewModelBase;

        Task NavigateToModalAsync<TViewModel>(object navigationData, bool isRootNavigate = false) where TViewModel : ViewModelBase;

        Task GoBack();

        Task CloseModal();

        /// <summary>
        /// Removes the top page of the main stack, under any modal page.
        /// </summary>
        Task PopNavigationStack();

        /// <summary>
        /// Adds a kept-aside stack back on top of the main one; false when there is none to add.
        /// </summary>
        Task<bool> TryToAddStack();

        ViewModelBase GetCurrentViewModel();

        ViewModelBase GetCurrentModalViewModel();

        /// <summary>
        /// The view models of the main stack, bottom first, then those of the modal pages.
        /// </summary>
        List<ViewModelBase> GetViewModels();

        /// <summary>
        /// Removes the pages between the first page of that view model type (itself too when
        /// included) and the current page; the save popin's call (no flag) keeps the screen it
        /// saves for.
        /// </summary>
        void RemoveStackRangeFromIndex(Type viewModelType, bool included = false);

        void RemoveViewModel<TViewModel>() where TViewModel : ViewModelBase;
    }
}
