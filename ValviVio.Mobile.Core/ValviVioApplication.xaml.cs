/*
 * Sets up the application's start: on platforms other than iOS and Android the constructor shows a
 * sites page at once, while OnStart sets a brand image resource, runs the base start logic and
 * then navigates to the root view model. The messaging and BLE services are resolved from the
 * dependency locator on first use and cached.
 */
using NS.Common.Xamarin.Forms.Core;
using NS.Common.Xamarin.Forms.Services.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValviVio.Mobile.Core.Views;
using ValviVio.Mobile.Core.Views.FileExplorer;
using ValviVio.Mobile.Core.ViewModels;
using Xamarin.Forms.Internals;
using ValviVio.Mobile.Services.Services.Ble;
using System;
using ValviVio.Mobile.Services.Services;

namespace ValviVio.Mobile.Core
{
    public partial class ValviVioApplication : MvvmApplication
    {
        private IBleService _bleService;
        private IMessagingService _messagingService;

        public ValviVioApplication(IDependencyLocator dependencyLocator) : base(dependencyLocator)
        {
            InitializeComponent();
            // On iOS and Android no page is set here; their first page comes from the navigation
            // started in OnStart.
            if (Device.RuntimePlatform != Device.iOS && Device.RuntimePlatform != Device.Android)
                MainPage = new SitesPage();
        }

        private IMessagingService MessagingService
        {
            // If the locator returns null, nothing is cached and the next read resolves again.
            get { return _messagingService ?? (_messagingService = DependencyLocator.Resolve<IMessagingService>()); }
        }

        private IBleService BleService
        {
            get { return _bleService ?? (_bleService = DependencyLocator.Resolve<IBleService>()); }
        }

        protected override void OnStart()
        {
            try
            {
                // Assigned before navigation, so the resource is in place when the first page is
                // built.
                Resources["Brand"] = "CalberixCharcoal.png";
                // Handle when your app starts
                base.OnStart();
                InitNavigation();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }

        private void InitNavigation()
        {
            // The task is not awaited, so OnStart returns before navigation finishes, and errors
            // inside it are not caught by OnStart's catch.
            DependencyLocator.Resolve<INavigationService>().NavigateToAsync<RootViewModel>();
        }
    }
}
