using System;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// Gateway firmware update (bootloader wizard), product database update from the distribution
    /// portal, cloud commissioning of the NFC emergency light.
    /// </summary>
    [Collection("gateway")]
    public class UpdateJobTests
    {
        private const string Gateway = "{'name':'Calberix-SIM','pin':'123456','firmware':'1.4.0','battery':3,'product':{'key':2,'reference':'0A1B2C120000'}}";

        [Fact]
        public void FirmwareIsStreamedIntoTheBootloaderMemory()
        {
            App.Start("{'name':'Calberix-SIM','pin':'123456','inRange':false,'ota':{'name':'OTA-SIM','base':134217728,'maxSize':4096}}");
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            var image = Enumerable.Range(0, 170).Select(i => (byte)(i * 7 + 3)).ToArray();
            File.WriteAllBytes(Path.Combine(App.Library, "flash_1_2_3.bin"), image);
            File.WriteAllBytes(Path.Combine(App.Library, "flash_1_2_0.bin"), new byte[32]);
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            Assert.Contains("Firmware version 1.2.3", App.Do("tap Select a gateway"));
            var screen = "";
            for (var step = 0; step < 4; step++) screen = App.Do("tap Next");
            for (var s = 0; s < 25 && !screen.Contains("The gateway firmware is updated."); s++) screen = App.Do("wait 1");

            Assert.Contains("The gateway firmware is updated.", screen);
            Assert.Equal(image, App.Gateway.OtaImage);

            // A second update in the same session ends only once its image is written.
            var second = image.Reverse().ToArray();
            File.WriteAllBytes(Path.Combine(App.Library, "flash_1_2_4.bin"), second);
            App.Do("tap Close");
            App.Do("wait 1");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            Assert.Contains("Firmware version 1.2.4", App.Do("tap Select a gateway"));
            for (var step = 0; step < 4; step++) screen = App.Do("tap Next");
            for (var s = 0; s < 25 && !screen.Contains("The gateway firmware is updated."); s++) screen = App.Do("wait 1");
            Assert.Equal(second, App.Gateway.OtaImage);
        }

        [Fact]
        public void DatabaseUpdatesFromThePortalOnlyWhenANewerVersionIsThere()
        {
            App.Start(Gateway);
            App.Do("tap Close");
            Assert.Contains("Database version\n1.0.12", App.Do("tap ConnectionPage_InfosBtn"));

            var portal = Directory.CreateDirectory(Path.Combine(App.Home, "SmartTool", "prod")).FullName;
            Publish(portal, "1.0.13");
            App.Do("tap Verify");
            var screen = App.Do("wait 2");
            Assert.Contains("alert: Update: The update succeeded.", screen);
            Assert.Contains("Database version\n1.0.13", screen);
            var product = Path.Combine(App.Library, "Configurations", "IRNITOO", "0D0E0F", "IRNITOO_0D0E0F_view.xml");
            Assert.Equal("<nitoo />", File.ReadAllText(product));
            Assert.False(Directory.Exists(Path.Combine(App.Library, "Configurations", "IRNITOO", "0A1B2C")));

            // The check at start asks for what is newer than the installed 1.0.13: nothing.
            var written = File.GetLastWriteTimeUtc(product);
            App.Restart();
            App.Do("tap Close");
            App.Do("wait 1");
            Assert.Equal(written, File.GetLastWriteTimeUtc(product));
            Assert.Contains("Database version\n1.0.13", App.Do("tap ConnectionPage_InfosBtn"));
        }

        [Fact]
        public void CommissioningKeysFromTheWebPageAreUploadedToTheEmergencyLight()
        {
            App.Start(NfcGateway());
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Do("tap Select a gateway");
            App.Do("tap New scan");
            App.Do("tap See details");

            Assert.Contains("web BaesPage_CustomWebView: https://commissioning.test/baes?serialNumber=SN000123&name=Hall+A&hardwareId=HW42"
                + "&hardwareVersion=1.2&firmwareVersion=1.0&reference=062500&macAddress=0004A3010203", App.Do("tap Commission"));
            App.Do("post BaesPage_CustomWebView {\"DeviceId\":\"dev-7\",\"PrimaryKey\":\"pk1\",\"SecondaryKey\":\"sk2\",\"HostName\":\"hub.test\",\"PlantId\":\"plant-9\",\"DeviceName\":\"Hall B\"}");
            Assert.Contains("[15] Device id | dev-7", App.Do("tap Submit"));
            App.Do("tap EquipmentConfigurationPage_UploadButton");
            App.Do("tap Transfer the changes");
            Assert.Contains("Transfer succeeded", App.Do("wait 3"));

            var memory = Convert.FromHexString((string)App.Gateway.State["product"]["nfc"]["memory"]);
            string At(int block, int bytes) => Encoding.ASCII.GetString(memory, block * 4, bytes).TrimEnd('\0');
            Assert.Equal(new[] { "Hall B", "dev-7", "pk1", "sk2", "hub.test", "plant-9" },
                new[] { At(27, 16), At(48, 16), At(52, 32), At(60, 32), At(68, 32), At(76, 16) });
        }

        /// <summary>
        /// A database version as the portal publishes it: a .tar.gz holding Content/&lt;v&gt;.zip,
        /// whose version folder has meta.xml, expert.json and one product file.
        /// </summary>
        private static void Publish(string portal, string version)
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var (name, text) in new[] { ("meta.xml", $"<meta><version>{version}</version></meta>"), ("expert.json", "{}"),
                    ("Configurations/IRNITOO/0D0E0F/IRNITOO_0D0E0F_view.xml", "<nitoo />") })
                    using (var entry = new StreamWriter(archive.CreateEntry(version + "/" + name).Open())) entry.Write(text);
            }
            zip.Position = 0;
            using var tar = new TarWriter(new GZipStream(File.Create(Path.Combine(portal, version + ".tar.gz")), CompressionLevel.Optimal), TarEntryFormat.Ustar);
            tar.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, $"Content/{version}.zip") { DataStream = zip });
        }

        /// <summary>
        /// The NFC emergency light's memory: header, allocation table, identification,
        /// configuration (name, commissioning page) and commissioning (product data).
        /// </summary>
        private static string NfcGateway()
        {
            var memory = new byte[80 * 4];
            void Put(int block, byte[] data) => data.CopyTo(memory, block * 4);
            Put(0, new byte[] { 0, 3, 0, 0 });
            Put(1, Convert.FromHexString("010007000C000002" + "0300130014000006" + "0500270029000006"));
            Put(7, Encoding.ASCII.GetBytes("NFCID01|PN062500|ID1234|SW1.0|MAC0004A3010203|||"));
            Put(19, new byte[] { 80 });
            foreach (var (block, text) in new[] { (27, "Hall A"), (31, "https://commissioning.test/baes"), (39, "SN000123"), (41, "HW42"), (43, "1.2"), (44, "1.0"), (45, "0004A3010203") })
                Put(block, Encoding.ASCII.GetBytes(text));
            return "{'name':'Calberix-SIM','pin':'123456','product':{'key':5,'nfc':{'uid':'04A1B2C3D4E5F6','password':'004E4643','memory':'" + Convert.ToHexString(memory) + "'}}}";
        }
    }
}
