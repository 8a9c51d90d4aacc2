using Microsoft.Extensions.DependencyInjection;
using ValviVio.Mobile.Core.Core;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble.CustomBle;
using ValviVio.Mobile.Services.Services.FileExplorer;

namespace ValviVio.Mobile.Android.Services
{
    /// <summary>
    /// The shared container plus this platform's services.
    /// </summary>
    public class DependencyLocator : DependencyLocatorBase
    {
        protected override void RegisterServices(IServiceCollection serviceCollection)
        {
            base.RegisterServices(serviceCollection);
            // A singleton: it holds the screen's wake lock between lock and unlock.
            serviceCollection.AddSingleton<IPlatformSpecificService, PlatformSpecificService>();
            serviceCollection.AddSingleton<IStockeurSpecificService, StockeurSpecificService>();
            serviceCollection.AddSingleton<IRootFolderLocatorService, RootFolderLocatorService>();
            serviceCollection.AddSingleton<ISettingsService, SettingsService>();
            serviceCollection.AddSingleton<IBleSpecificService, BleSpecificService>();
            serviceCollection.AddSingleton<IDevTestService, DevTestService>();
            serviceCollection.AddSingleton<IKeyboardEvents, KeyboardEvents>();
        }
    }
}
