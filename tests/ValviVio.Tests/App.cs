using System;
using System.IO;
using NS.Common.Xamarin.Forms.Core;
using Plugin.BluetoothLE;
using ValviVio.Mobile.Services.Messages;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Example;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ValviVio.Tests
{
    /// <summary>
    /// Starts the app as the example does (MainActivity on the stand-ins, on the test's thread) and
    /// drives its screen. Each start gets a home folder of its own: the library is Home/Documents,
    /// downloads go to Home/Download, the app's data (properties, permissions) to Home/.local/share.
    /// Tests that start the app are synchronous and belong to the "gateway" collection.
    /// </summary>
    public static class App
    {
        public static string Home { get; private set; }

        public static string Library => Path.Combine(Home, "Documents");

        public static SimulatedGateway Gateway => ((SimulatedAdapter)CrossBleAdapter.Current).Gateway;

        /// <summary>
        /// A first start: a new home, the gateway file written there, a new simulated radio.
        /// </summary>
        public static void Start(string gatewayJson, string share = null)
        {
            Stop();
            Home = Directory.CreateTempSubdirectory("valvivio-").FullName;
            Environment.SetEnvironmentVariable("HOME", Home);
            File.WriteAllText(Path.Combine(Home, "gateway.json"), gatewayJson);
            Environment.SetEnvironmentVariable("VALVIVIO_GATEWAY", Path.Combine(Home, "gateway.json"));
            CrossBleAdapter.Current = new SimulatedAdapter();
            Program.Launch(share);
        }

        /// <summary>
        /// The user opens the app again: same home, same radio.
        /// </summary>
        public static void Restart()
        {
            Stop();
            Program.Launch(null);
        }

        /// <summary>
        /// The last app goes as its process would: its gateway link closes, and its root view model
        /// (whose handlers the messaging center keeps for good) hears no more messages.
        /// </summary>
        private static void Stop()
        {
            if (!(Xamarin.Forms.Application.Current is MvvmApplication app)) return;
            app.DependencyLocator.Resolve<IBleService>().DisconnectSilent();
            if (!(app.MainPage?.BindingContext is object root)) return;
            foreach (var message in new[] { "BleStatusChanged", "OnFailureMode", "OnDeviceReconnection" })
                MessagingCenter.Unsubscribe<BleStatusMessage>(root, message);
            MessagingCenter.Unsubscribe<GatewayBatteryLevelUpdateMessage>(root, "GatewayBatteryLevelUpdate");
        }

        /// <summary>
        /// One screen command (as typed in the example); returns the screen after it.
        /// </summary>
        public static string Do(string command) => Screen.Execute(command);

        /// <summary>
        /// A service or view model from the running app's container.
        /// </summary>
        public static T Resolve<T>() => ((MvvmApplication)Xamarin.Forms.Application.Current).DependencyLocator.Resolve<T>();
    }
}
