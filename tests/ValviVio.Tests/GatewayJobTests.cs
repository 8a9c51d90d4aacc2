using System.IO;
using System.Linq;
using NS.Common.Xamarin.Forms.Services.Navigation;
using ValviVio.Mobile.Core.ViewModels;
using ValviVio.Mobile.Services.Services.Storage;
using ValviVio.Mobile.Services.Services.User;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// The gateway's jobs, from the program's start: its link and battery, the side menu's controls,
    /// the paired gateways, the lux meter, the information screen and the pairing help (the connect
    /// job itself is StartTests').
    /// </summary>
    [Collection("gateway")]
    public class GatewayJobTests
    {
        private const string Gateway = "{'name':'Calberix-SIM','pin':'123456','firmware':'1.4.0','battery':2,'lux':300,'product':{'key':2,'reference':'0A1B2C120000'}}";

        [Fact]
        public void ScanWithoutGatewaySaysSo()
        {
            App.Start("{}");
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            Assert.Contains("The gateway was not detected.", App.Do("wait 4"));
        }

        [Fact]
        public void BatteryShownAndLostLinkRetriedOrClosed()
        {
            var screen = Connect(Gateway.Replace("'battery':2", "'battery':1"));
            Assert.Contains("Calberix-SIM\nAlmost empty\n", screen);
            Assert.Contains("progress: 30%", screen);
            Assert.Contains("alert: Low battery: The gateway battery is almost empty. [OK]", screen);
            App.Do("answer OK");

            App.Gateway.State["inRange"] = false;
            Assert.Contains("alert: Bluetooth connection: The connection to the gateway was lost. [Retry] [Close]", App.Do("wait 6"));
            App.Gateway.State["inRange"] = true;
            Assert.Contains("toast: <<Calberix-SIM>> connected :)", App.Do("answer Retry"));

            App.Gateway.State["inRange"] = false;
            App.Do("wait 6");
            Assert.Contains("button Start the pairing", App.Do("answer Close"));
            // The gateway connected to is the favourite, preselected by the next scan.
            App.Gateway.State["inRange"] = true;
            App.Do("tap Start the pairing");
            Assert.Contains("Calberix-SIM | •\n", App.Do("wait 1"));
        }

        [Fact]
        public void SideMenuSetsIrPowerLaserModeTestsAndForgetsTheGateway()
        {
            Connect();
            Assert.Contains("Infrared power\nLow\n", App.Do("tap Low"));
            Assert.Equal(0, (int)App.Gateway.State["irLevel"]);
            App.Do("tap High");
            Assert.Equal(2, (int)App.Gateway.State["irLevel"]);
            Assert.Contains("Infrared power\nMedium\n", App.Do("tap Medium"));
            Assert.Equal(1, (int)App.Gateway.State["irLevel"]);

            var storage = App.Resolve<IStorageService>();
            App.Do("toggle MenuPage_LaserSwitch");
            Assert.True(storage.TryRead("LaserModeOn", out bool laser) && laser);
            var laserOffs = LaserOffFrames();
            App.Do("toggle MenuPage_LaserSwitch");
            Assert.True(storage.TryRead("LaserModeOn", out laser) && !laser);
            Assert.Equal(laserOffs + 1, LaserOffFrames());

            App.Do("tap On test");
            Assert.True((bool)App.Gateway.State["lights"]["240"]);
            App.Do("tap Off test");
            Assert.False((bool)App.Gateway.State["lights"]["240"]);
            Assert.Contains(App.Gateway.Received, f => f.Skip(2).SequenceEqual(new byte[] { 4, 0x7F, 0, 0x65, 0x8B, 1, 0xF0 }));

            App.Do("tap Forget the favorite gateway");
            Assert.False(storage.TryRead("GatewayName", out string _));
        }

        [Fact]
        public void PairedGatewayListedForgottenAndUnpaired()
        {
            Connect();
            Assert.Contains("[0] • | Calberix-SIM", App.Do("tap MenuPage_GatewayManagementBtn"));
            App.Do("tap GatewayManagementPage_DeleteFavoriteGatewayBtn");
            Assert.False(App.Resolve<IStorageService>().TryRead("GatewayName", out string _));

            App.Do("pick GatewayManagementPage_GatewayListView 0");
            Assert.Contains("alert: Unpair:", App.Do("tap Unpair the gateways"));
            App.Do("answer Yes");
            Assert.False((bool)App.Gateway.State["paired"]);
        }

        [Fact]
        public void LuxMeterShowsTheGatewayLuxAndZeroWhenUnanswered()
        {
            Connect();
            Assert.Contains("300 Lux", App.Do("tap Luminosity"));
            App.Gateway.State["lux"] = 1234;
            Assert.Contains("1234 Lux", App.Do("tap Read the luminosity"));
            // A request the gateway leaves unanswered times out; the meter then reads 0.
            App.Gateway.State.Remove("lux");
            App.Do("tap Read the luminosity");
            Assert.Contains("0 Lux", App.Do("wait 2"));
        }

        /// <summary>
        /// The expert code stays in force: a wrong one leaves expert mode off.
        /// </summary>
        [Fact]
        public void InfoShowsVersionsRefusesAWrongExpertCodeAndStoresTimeoutAndEnvironment()
        {
            Connect();
            Assert.Contains("Application version\n1.0.0\nGateway version\n1.4.0\nDatabase version\n1.0.12\n", App.Do("tap ScanProductPage_InfosBtn"));

            App.Do("type InfoPage_ExpertCodeValueLbl wrong");
            Assert.Contains("alert: Incorrect code:", App.Do("tap Submit"));
            App.Do("answer OK");
            Assert.False(App.Resolve<IUserService>().IsExpert);

            // The time-out and the environment are shown in test mode only: set through the screen's view model.
            var info = App.Resolve<INavigationService>().GetViewModels().OfType<InfoViewModel>().Single();
            Directory.CreateDirectory(Path.Combine(App.Home, "SmartTool", "preprod"));
            info.SetPPCmd.Execute(null);
            Assert.Contains("alert: ", App.Do("wait 1"));
            App.Do("answer OK");
            info.TimerNitoo = "2500";
            App.Do("tap InfoPage_CloseBtn");
            var storage = App.Resolve<IStorageService>();
            Assert.True(storage.TryRead("TimerNitoo", out int timeout) && timeout == 2500);
            Assert.True(storage.TryRead("SmartToolConfiguration", out string environment) && environment == "preprod");
        }

        /// <summary>
        /// A gateway that does not answer the connection leads to the pairing help.
        /// </summary>
        [Fact]
        public void PairingHelpOpensTheSettingsAndRescans()
        {
            App.Start(Gateway);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("wait 1");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Gateway.State["inRange"] = false;
            App.Do("tap Select a gateway");
            Assert.Contains("button Scan again", App.Do("wait 6"));

            Assert.Contains("intent: android.settings.BLUETOOTH_SETTINGS", App.Do("tap Open the Bluetooth settings"));
            App.Gateway.State["inRange"] = true;
            App.Do("tap Scan again");
            Assert.Contains("[0] • | Calberix-SIM", App.Do("wait 1"));
        }

        private static int LaserOffFrames() => App.Gateway.Received.Count(f => f.Skip(2).SequenceEqual(new byte[] { 1, 0x4D, 0, 0 }));

        /// <summary>
        /// Starts the app, scans, and connects to the gateway; the screen 3 s later.
        /// </summary>
        private static string Connect(string gateway = Gateway)
        {
            App.Start(gateway);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("wait 1");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Do("tap Select a gateway");
            return App.Do("wait 3");
        }
    }
}
