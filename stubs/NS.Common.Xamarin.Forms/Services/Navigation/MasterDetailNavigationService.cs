// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): navigation on a master-detail shell.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.Core;
using NS.Common.Xamarin.Forms.ViewModels;
using global::Xamarin.Forms;

namespace NS.Common.Xamarin.Forms.Services.Navigation
{
    /// <summary>
    /// A master-detail page becomes the main page; other pages go on the detail NavigationPage
    /// (or on a NavigationPage main page), or on the application's modal stack. Pages are found
    /// by ViewModelLocator's naming rule.
    /// </summary>
    public class MasterDetailNavigationService : INavigationService
    {
        private static Application App => Application.Current;

        private static IReadOnlyList<Page> ModalStack => App.MainPage?.Navigation.ModalStack ?? new List<Page>();

        private static NavigationPage Detail => (App.MainPage as MasterDetailPage)?.Detail as NavigationPage ?? App.MainPage as NavigationPage;

        /// <summary>
        /// The page the user sees: the top modal page, else the top of the main stack.
        /// </summary>
        internal static Page VisiblePage
        {
            get
            {
                Page page = ModalStack.LastOrDefault() ?? App.MainPage;
                page = (page as MasterDetailPage)?.Detail ?? page;
                return (page as NavigationPage)?.CurrentPage ?? page;
            }
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase => Navigate(typeof(TViewModel), null, false, false);

        public Task NavigateToAsync<TViewModel>(bool isRootNavigate) where TViewModel : ViewModelBase => Navigate(typeof(TViewModel), null, false, isRootNavigate);

        public Task NavigateToAsync<TViewModel>(object navigationData, bool isRootNavigate = false) where TViewModel : ViewModelBase => Navigate(typeof(TViewModel), navigationData, false, isRootNavigate);

        public Task NavigateToAsync<TViewModel>(object navigationData, bool isModal, bool isRootPage) where TViewModel : ViewModelBase => Navigate(typeof(TViewModel), navigationData, isModal, isRootPage);

        public Task NavigateToAsync(Type viewModelType) => Navigate(viewModelType, null, false, false);

        public Task NavigateToModalAsync<TViewModel>() where TViewModel : ViewModelBase => Navigate(typeof(TViewModel), null, true, false);

        public Task NavigateToModalAsync<TViewModel>(bool isRootNavigate) where TViewModel : ViewModelBase => Navigate(typeof(TViewModel), null, true, isRootNavigate);

        public Task NavigateToModalAsync<TViewModel>(object navigationData, bool isRootNavigate = false) where TViewModel : ViewModelBase => Navigate(typeof(TViewModel), navigationData, true, isRootNavigate);

        // Back from a modal page (the macro's favourites, their save popin) closes that page.
        public async Task GoBack()
        {
            if (ModalStack.Count > 0) await CloseModal();
            else await PopNavigationStack();
        }

        public async Task CloseModal()
        {
            if (ModalStack.Count > 0) await App.MainPage.Navigation.PopModalAsync();
        }

        public async Task PopNavigationStack()
        {
            if (Detail?.StackDepth > 1) await Detail.PopAsync();
        }

        // This service keeps a single main stack, so there is never a second one to add back.
        public Task<bool> TryToAddStack() => Task.FromResult(false);

        public ViewModelBase GetCurrentViewModel() => Detail?.CurrentPage?.BindingContext as ViewModelBase;

        public ViewModelBase GetCurrentModalViewModel() => ModalStack.LastOrDefault()?.BindingContext as ViewModelBase;

        public List<ViewModelBase> GetViewModels()
        {
            var pages = (Detail?.Navigation.NavigationStack ?? new List<Page>()).Concat(ModalStack);
            return pages.Select(p => p.BindingContext).OfType<ViewModelBase>().ToList();
        }

        public void RemoveStackRangeFromIndex(Type viewModelType, bool included = false)
        {
            var stack = Detail.Navigation.NavigationStack.ToList();
            int index = stack.FindIndex(p => p.BindingContext?.GetType() == viewModelType);
            if (index < 0) return;
            for (int i = included ? index : index + 1; i < stack.Count - 1; i++)
                Detail.Navigation.RemovePage(stack[i]);
        }

        public void RemoveViewModel<TViewModel>() where TViewModel : ViewModelBase
        {
            var page = Detail.Navigation.NavigationStack.LastOrDefault(p => p.BindingContext is TViewModel);
            if (page != null) Detail.Navigation.RemovePage(page);
        }

        private async Task Navigate(Type viewModelType, object navigationData, bool isModal, bool isRoot)
        {
            Type pageType = ViewModelLocator.GetPageType(viewModelType)
                ?? throw new InvalidOperationException("No page for " + viewModelType.FullName);
            var page = (Page)Activator.CreateInstance(pageType);
            if (!(page.BindingContext is ViewModelBase viewModel))
                page.BindingContext = viewModel = (ViewModelBase)MvvmApplication.Resolve(viewModelType);

            if (page is MasterDetailPage || App.MainPage == null)
                App.MainPage = page is MasterDetailPage ? page : new NavigationPage(page);
            else if (isModal)
            {
                if (isRoot)
                    while (ModalStack.Count > 0) await App.MainPage.Navigation.PopModalAsync(false);
                await App.MainPage.Navigation.PushModalAsync(page);
            }
            else
            {
                NavigationPage detail = Detail;
                await detail.PushAsync(page);
                if (isRoot)
                    foreach (Page below in detail.Navigation.NavigationStack.Where(p => p != page).ToList())
                        detail.Navigation.RemovePage(below);
            }

            if (App.MainPage is MasterDetailPage masterDetail) masterDetail.IsPresented = false;
            await viewModel.OnNavigatedTo(navigationData);
        }
    }
}
