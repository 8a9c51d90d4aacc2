using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using NS.Common.Xamarin.Forms.Services.Navigation;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// The product configuration jobs, each from the program's start with a product in front of
    /// the simulated gateway, read and written through the product database.
    /// </summary>
    [Collection("gateway")]
    public class ConfigurationJobTests
    {
        // Nitoo light sensor 0A1B2C: mode AUTO, delay 60 s, outputs 1+4, offset -10, setpoint and
        // daylight (factor 5), switch-off in 10:30:00.
        private const string Nitoo = "{'key':2,'variant':1,'reference':'0A1B2C120000','nitoo':{'31/20':0,'31/21':600,'31/22':5,'31/23':-10,'31/24':1,'31/25':60,'31/26':130,'31/27':300,'31':'0A1E00'}}";

        // CP light sensor 20-1 (table 0); table 1: mode 1 at 10, time-out 300 at 12, level 450 at
        // 43. The mode's write code (20) is mapped nowhere, so that write does not take.
        private const string Cp = "{'key':4,'cp':{'tables':{'0':'1401 0201','1':'0000000000000000000001002C010000000000000000000000000000000000000000000000000000000000C20100'},'writes':{'21':[1,12],'4':[1,43]}}}";

        public ConfigurationJobTests() => CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;

        private static IEquipmentConfigurationService Equipment => App.Resolve<IEquipmentConfigurationService>();

        [Fact]
        public void ScanFindsTheProductOrSaysNoneIsThere()
        {
            Connect(null);
            Assert.Contains("No device found", Do("tap New scan", "wait 2"));

            File.WriteAllText(Path.Combine(App.Home, "gateway.json"), Gateway(Nitoo));
            var screen = Do("tap New scan");

            Assert.Contains("== DEVICE FOUND ==\ntap • | Information\nLight sensor\nimage: " + App.Library, screen);
            Assert.Contains("IRNITOO_0A1B2C_picture.gif", screen);
            Assert.Contains("button Tools", screen);
            Assert.Equal(("0A1B2C", "12"), (Equipment.CurrentProductReference, Equipment.CurrentProductSoftwareVersion));
        }

        [Theory]
        [InlineData("nitoo", "== Light sensor ==", "Mode | Automatic", "Switch-off delay | 600", "Daylight setpoint (lx) | 300", "Measure offset (lx) | -10", "Measured daylight (lx) | 1500",
            "Battery | Level | Rechargeable battery | 66%")]
        [InlineData("cp", "== CP light sensor ==", "Detection mode | Presence", "Time-out (s) | 300", "Light level (lx) | 450")]
        [InlineData("nfc", "== 062500 ==", "ID | 1234", "Standby light level (%) | 80", "IPv4 address | 192.168.1.10", "IPv6 address | 2001:0DB8:0000:0000:0000:0000:0000:0001",
            "SIM code | 1234", "Name | Hall A", "Commissioning page | https://eliot.local", "Serial number | SN000042", "MAC address | 0004A3010203")]
        public void ConfigurationIsReadFromTheProductsMemory(string family, params string[] rows)
        {
            var screen = Open(Product(family));

            Assert.Contains("Original settings", screen);
            Assert.All(rows, row => Assert.Contains(row, screen));
            Assert.DoesNotContain("Error while loading", screen);
        }

        [Fact]
        public void EditorsChangeValuesAndRefuseOutOfRange()
        {
            Open(Nitoo);
            Assert.Contains("Switch-off delay | 1500", Do("tap Switch-off delay", "pick picker1 2", "pick picker2 30", "tap Submit"));
            Do("tap Outputs", "pick BitmapPage_ChoiceList 1", "tap Submit");
            Assert.Contains("toast: The value must be between -50 and 50", Do("tap Measure offset (lx)", "tap 6", "tap 0", "tap -", "tap Submit"));
            Assert.Contains("Measure offset (lx) | -6", Do("tap c", "tap Submit"));
            Assert.Contains("Daylight setpoint (lx) | 525", Do("tap Daylight setpoint (lx)", "type PercentPage_Slider 50", "tap Submit"));
            var hour = (DateTime.Now.Hour + 2) % 24;
            Do("tap Scheduled switch-off", $"pick picker1 {hour}", "tap Submit");
            var screen = Do("tap Mode", "pick DictionaryPage_ChoiceList 2");

            Assert.Contains("6 changes", screen);
            Assert.Contains("Mode | Off", screen);
            Assert.DoesNotContain("Switch-off delay", screen);
            Assert.Equal("7", Value("ID_OUTPUTS"));
            Assert.Equal(hour, DateTime.Parse(Value("ID_SCHEDULE")).Hour);

            Open(Nfc());
            Do("tap Standby light level (%)", "type PercentPage_Slider 55", "tap Submit");
            Do("tap IPv4 address", "type StringPage_ValueLabel 10", "tap Submit");
            Do("tap IPv6 address", "type StringPage_ValueLabel FE80", "tap Submit");
            Assert.Contains("toast: The SIM code has a wrong length.", Do("tap SIM code", "tap 9", "tap 8", "tap 7", "tap Submit"));
            Do("tap 6", "tap Submit");
            screen = Do("tap Name", "type StringPage_ValueLabel Hall B", "tap Submit");

            Assert.Contains("5 changes", screen);
            foreach (var row in new[] { "Standby light level (%) | 55", "IPv4 address | 10.168.1.10", "IPv6 address | FE80:0DB8:", "SIM code | 9876", "Name | Hall B" })
                Assert.Contains(row, screen);
        }

        [Theory]
        [InlineData("nitoo", "tap Mode;pick DictionaryPage_ChoiceList 2", "product.nitoo['31/20']", "2", "Transfer succeeded")]
        [InlineData("cp", "tap Detection mode;pick DictionaryPage_ChoiceList 2;tap Time-out (s);tap 6;tap 0;tap 0;tap Submit", "product.cp.tables.1", "01005802", "1 parameter was not uploaded")]
        [InlineData("nfc", "tap Name;type StringPage_ValueLabel Hall B;tap Submit", "product.nfc.memory", "48616C6C2042", "Transfer succeeded")]
        public void UploadWritesTheChangesAndCountsThoseNotTaken(string family, string edits, string written, string value, string result)
        {
            Open(Product(family));
            Do(edits.Split(';'));

            var screen = Do("tap EquipmentConfigurationPage_UploadButton", "tap Transfer the changes", "wait 2");

            Assert.Contains(result, screen);
            Assert.Contains(value, (string)App.Gateway.State.SelectToken(written));
            if (family == "cp")
                Assert.Contains("[0] Detection mode", Do("tap UploadConfigurationPage_SucceedBtn"));
        }

        [Fact]
        public void SwitchIsToggledUploadedAndReadBack()
        {
            Assert.Contains("switch EquipmentConfigurationPage_ParameterSwitchValueLabel: on", Open(Nitoo));

            var screen = Do("toggle EquipmentConfigurationPage_ParameterSwitchValueLabel", "tap EquipmentConfigurationPage_UploadButton", "tap Transfer the changes", "wait 2");

            Assert.Contains("Transfer succeeded", screen);
            Assert.Equal(0, (int)App.Gateway.State["product"]["nitoo"]["31/24"]);
            Assert.Contains("switch EquipmentConfigurationPage_ParameterSwitchValueLabel: off", Do("tap Close", "back", "tap See details"));
        }

        [Fact]
        public void CommunicationTestLogsItsCyclesToTheDownloadFolder()
        {
            Open(Nitoo);
            Do("tap Mode", "pick DictionaryPage_ChoiceList 1", "tap EquipmentConfigurationPage_UploadButton");
            // The upload screen's qualification button (hidden unless IsTest) runs this command.
            var upload = (UploadConfigurationViewModel)App.Resolve<INavigationService>().GetCurrentViewModel();
            // The screen listens to every frame from its opening on, even left before a test.
            upload.QualificationCmd.Execute(null);
            Assert.Contains("Transfer succeeded", Do("back", "tap Transfer all", "wait 2"));
            upload.QualificationCmd.Execute(null);

            Assert.Contains("Frame: 3", Do("type entry1 3", "type entry2 0", "tap both", "wait 1"));

            var log = File.ReadAllLines(Directory.GetFiles(Path.Combine(App.Home, "Download"), "*.txt").Single());
            Assert.EndsWith(" , Start ", log[2]);
            Assert.EndsWith(" , Stop", log.Last());
            Assert.Equal(3, log.Count(line => line.Contains(", Request Read Nitoo value, ValviVio, Gateway, [0;")));
            Assert.Equal(3, log.Count(line => line.Contains(", Request Write Nitoo value, ValviVio, Gateway, [0;")));
            Assert.Equal(6, log.Count(line => line.Contains(", Response Answer Nitoo value, Gateway, ValviVio, [0;")));
            Assert.Equal(1, (int)App.Gateway.State["product"]["nitoo"]["31/20"]);
        }

        [Fact]
        public void ResetLoadsTheFactoryTemplateForUpload()
        {
            Open(Nitoo);
            Do("tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 0");

            var screen = Do("answer Reset");
            Assert.Contains("Original settings", screen);
            Assert.Contains("Measure offset (lx) | 0", screen);

            Assert.Contains("Transfer succeeded", Do("tap EquipmentConfigurationPage_UploadButton", "tap Transfer all", "wait 2"));
            var values = App.Gateway.State["product"]["nitoo"];
            Assert.Equal((0, 600, 1, 0, 60), ((int)values["31/20"], (int)values["31/21"], (int)values["31/22"], (int)values["31/23"], (int)values["31/25"]));
        }

        [Fact]
        public void ConfigurationAndMacroAreSavedAndShared()
        {
            Open(Nitoo);
            Do("tap Mode", "pick DictionaryPage_ChoiceList 2", "tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 4");
            // An empty name is refused and nothing is written.
            Assert.Contains("The name is invalid.", Do("tap Save here", "tap Save"));
            Assert.False(Directory.Exists(Path.Combine(App.Library, "ValviVio")) && Directory.EnumerateFiles(Path.Combine(App.Library, "ValviVio")).Any());

            var screen = Do("type \"New name\" office", "tap Save");
            Assert.Contains("== Light sensor ==", screen);
            Assert.Contains("Configuration saved", screen);
            Assert.Contains("\"ID_MODE\": \"2\"", File.ReadAllText(Path.Combine(App.Library, "ValviVio", "office.clu")));

            screen = Do("tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 3");
            var archive = screen.Split("intent: ").Last().Split("fileprovider")[1].Split(')')[0];
            Assert.Contains("android.intent.action.SEND", screen);
            using (var zip = ZipFile.OpenRead(archive))
                Assert.Equal(new[] { ".clu", ".json" }, zip.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(e => e));

            Do("tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 5", "tap FloorsPage_FileCheckBox", "tap Save");
            // The macro's save closes its favourites and shows the toast on the configuration.
            Assert.Contains("Configuration saved", Do("tap Save here", "type \"New name\" mode", "tap Save"));
            var macro = File.ReadAllText(Path.Combine(App.Library, "Favorites", "mode.mclu"));
            Assert.Contains("\"ID_MODE\": \"2\"", macro);
            Assert.DoesNotContain("ID_DELAY", macro);
        }

        [Fact]
        public void ComparisonShowsTheDifferencesAndRefusesAnotherReference()
        {
            Open(Nitoo);
            Directory.CreateDirectory(Path.Combine(App.Library, "ValviVio"));
            File.WriteAllText(Path.Combine(App.Library, "ValviVio", "sensor-cp.clu"), "{'Reference':'20-1','SoftwareVersion':'2.1','ApplicationKey':4,'Values':{}}");
            Do("tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 4", "tap Save here", "type \"New name\" office", "tap Save");
            Do("tap Mode", "pick DictionaryPage_ChoiceList 2", "tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 2");

            var screen = Do("pick SitesPage_ItemsList 0");
            Assert.Contains("list EquipmentConfigurationComparePage_DifferenceOnlyConfigurationList\n  [0] Detection #EquipmentConfigurationComparePage_MainTitleCell\n  [1] Mode | Off | Automatic #", screen);
            Assert.DoesNotContain("Measure offset", screen);
            Assert.Contains("Measure offset (lx) | -10 | -10", Do("toggle EquipmentConfigurationComparePage_ShowHideDifferencesToggle"));

            // The menu acts on a change of row (here through Information, which opens the product's page).
            Do("tap Close", "tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 1", "tap EquipmentConfigurationPage_MenuBtn", "pick EquipmentConfigurationPage_SubMenuList 2");
            Assert.Contains("The files are for different products.", Do("pick SitesPage_ItemsList 1"));
            Assert.Contains("== Light sensor ==", Do("answer Ok"));
        }

        [Fact]
        public void SavedFileOpensOfflineAndGoesToEachProduct()
        {
            Connect(Nitoo);
            var saved = Path.Combine(App.Library, "ValviVio", "office.clu");
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.WriteAllText(saved, "{'Reference':'0A1B2C','SoftwareVersion':'12','ApplicationKey':2,'NitooVariantCode':1,'Values':{'ID_MODE':'1','ID_DELAY':'300','ID_OUTPUTS':'3','ID_LUX_OFFSET':'5','ID_SETPOINT':'80','ID_LED':'1','ID_SCHEDULE':'" + DateTime.Now.AddHours(2) + "'}}");

            var screen = Do("tap Load settings", "pick SitesPage_ItemsList 0");
            Assert.Contains("Mode | Manual", screen);
            Assert.DoesNotContain(App.Gateway.Received, frame => frame[2] == 2);

            foreach (var product in new[] { Nitoo, Nitoo.Replace("'31/23':-10", "'31/23':20") })
            {
                File.WriteAllText(Path.Combine(App.Home, "gateway.json"), Gateway(product));
                Assert.Contains("Transfer succeeded", Do("tap EquipmentConfigurationPage_UploadButton", "tap Transfer all", "wait 2"));
                var values = App.Gateway.State["product"]["nitoo"];
                Assert.Equal((1, 300, 3, 5, 80), ((int)values["31/20"], (int)values["31/21"], (int)values["31/22"], (int)values["31/23"], (int)values["31/25"]));
                Assert.StartsWith("013B", (string)values["31"]);
                Do("tap Close");
            }
        }

        private static string Product(string family) => family == "nitoo" ? Nitoo : family == "cp" ? Cp : Nfc();

        private static string Gateway(string product) => "{'name':'Calberix-SIM','pin':'123456','firmware':'1.4.0','battery':3" + (product == null ? "" : ",'product':" + product) + "}";

        // NFC emergency light 062500: header, allocation table, identification, configuration
        // (level 80, 192.168.1.10, 2001:db8::1, SIM 1234, name, page) and commissioning clusters.
        private static string Nfc()
        {
            var memory = new byte[320];
            Convert.FromHexString("00030000010007000C00000203001300140000060500270029000006").CopyTo(memory, 0);
            Convert.FromHexString("500000000A01A8C020010DB8000000000000000000000001").CopyTo(memory, 76);
            foreach (var (block, text) in new[] { (7, "NFCID01|PN062500|ID1234|SW1.0|MAC0004A3010203|||"), (25, "1234"), (27, "Hall A"), (31, "https://eliot.local"), (39, "SN000042"), (45, "0004A3010203") })
                Encoding.ASCII.GetBytes(text).CopyTo(memory, block * 4);
            return "{'key':5,'nfc':{'uid':'04A1B2C3D4E5F6','password':'004E4643','memory':'" + Convert.ToHexString(memory) + "'}}";
        }

        /// <summary>
        /// The app started with that product in front of the gateway, connected, on the scan screen.
        /// </summary>
        private static void Connect(string product)
        {
            App.Start(Gateway(product));
            Do("tap Close", "tap Start the pairing", "pick GatewayFoundPage_GatewayListView 0", "tap Select a gateway");
        }

        /// <summary>
        /// ... then scanned, and its configuration read ("See details").
        /// </summary>
        private static string Open(string product)
        {
            Connect(product);
            return Do("tap New scan", "tap See details");
        }

        // The commands in turn; the screen after the last.
        private static string Do(params string[] commands)
        {
            var screen = "";
            foreach (var command in commands)
                screen = App.Do(command);
            return screen;
        }

        // The screen edits the applicative product; the configuration product keeps what was read.
        private static string Value(string name) => Equipment.ProductSettings.ApplicativeConfigurationProduct.Display.MainTitles.SelectMany(t => t.Parameters).Single(p => p.Name == name).Value;
    }
}
