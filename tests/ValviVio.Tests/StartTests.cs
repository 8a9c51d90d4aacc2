using System.IO;
using System.Linq;
using NS.Common.Xamarin.Forms.Services.Navigation;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;
using ValviVio.Mobile.Services.Messages;
using Xamarin.Forms;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// The program's start on the Android head: MainActivity, its launch intent and its requests.
    /// </summary>
    [Collection("gateway")]
    public class StartTests
    {
        private const string Gateway = "{'name':'Calberix-SIM','pin':'123456','firmware':'1.4.0','battery':3,'product':{'key':2,'reference':'0A1B2C120000'}}";

        [Fact]
        public void FirstStartAsksPermissionsAndShowsTheTutorialUntilTicked()
        {
            App.Start(Gateway);
            var screen = App.Do("screen");
            Assert.Contains("permissions asked and allowed: ACCESS_COARSE_LOCATION", screen);
            Assert.Contains("== menu: Menu ==", screen);
            Assert.Contains("image: Tutoriel1.png", screen);

            App.Do("tap Never show again");
            Assert.Contains("button Start the pairing", App.Do("tap Close"));

            App.Restart();
            screen = App.Do("screen");
            Assert.DoesNotContain("permissions asked", screen);
            Assert.DoesNotContain("Tutoriel", screen);
            Assert.Contains("button Start the pairing", screen);
        }

        [Fact]
        public void ConnectingPairsTheGatewayWithThePin()
        {
            App.Start(Gateway);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");

            Assert.Contains("button New scan", App.Do("tap Select a gateway"));
            Assert.True((bool)App.Gateway.State["paired"]);
            // A nearby device asking to pair on its own gets no PIN.
            var stranger = new global::Android.Bluetooth.BluetoothDevice("00:11:22:33:44:55");
            global::Android.App.Application.Context.SendBroadcast(new global::Android.Content.Intent(global::Android.Bluetooth.BluetoothDevice.ActionPairingRequest)
                .PutExtra(global::Android.Bluetooth.BluetoothDevice.ExtraDevice, stranger));
            Assert.NotEqual(global::Android.Bluetooth.Bond.Bonded, stranger.BondState);
            // Then the laser is sent off and the menu offers the gateway's tools.
            Assert.Contains("[2] • | DALI", App.Do("wait 3"));
            Assert.Contains(App.Gateway.Received, f => f.Skip(2).SequenceEqual(new byte[] { 1, 0x4D, 0, 0 }));
        }

        [Fact]
        public void SharedFileIsCopiedIntoDownloads()
        {
            var shared = Path.Combine(Directory.CreateTempSubdirectory().FullName, "site.bclu");
            File.WriteAllText(shared, "shared");
            var told = false;
            MessagingCenter.Subscribe<FileDownloadedMessage>(this, "FileInStockeurDownloaded", m => told = m.FileDownload);

            App.Start(Gateway, shared);
            MessagingCenter.Unsubscribe<FileDownloadedMessage>(this, "FileInStockeurDownloaded");

            Assert.True(told);
            Assert.Equal("shared", File.ReadAllText(Path.Combine(App.Home, "Download", "site.bclu")));
        }

        /// <summary>
        /// The screens are opened as the file library and the parameter list open them (those
        /// paths are their jobs').
        /// </summary>
        [Fact]
        public void CompareAndIpv6ScreensTurnTheScreenToLandscape()
        {
            App.Start(Gateway);
            App.Do("screen");
            var navigation = App.Resolve<INavigationService>();

            navigation.NavigateToModalAsync<EquipmentCompareViewModel>(false);
            Assert.Contains("(landscape)", App.Do("screen"));
            Assert.DoesNotContain("(landscape)", App.Do("tap Close"));

            navigation.NavigateToModalAsync<IPV6ViewModel>(false);
            Assert.Contains("(landscape)", App.Do("screen"));
        }
    }
}
