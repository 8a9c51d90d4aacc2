using System;
using System.IO;
using NS.Common.Xamarin.Forms.Core;
using Plugin.BluetoothLE;
using ValviVio.Example;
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
        public static void Restart() => Program.Launch(null);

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
