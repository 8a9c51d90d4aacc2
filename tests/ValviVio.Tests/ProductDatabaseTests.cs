using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ValviVio.Mobile.Android.Services;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.Frames.NFC;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Serialization;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using ValviVio.Mobile.Services.Services.Archive;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Services.SmartTool;
using ValviVio.Mobile.Services.Services.Storage;
using ValviVio.Mobile.Services.Services.TimeScheduler;
using ValviVio.Mobile.Services.Services.User;
using ValviVio.Mobile.Services.Services.WebClient;
using ValviVio.Mobile.Services.Services.XMLParserService;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// The embedded product database unpacked by the update check, and a saved NFC configuration
    /// decoded by the services the product jobs use, in the app's own library folder.
    /// </summary>
    [Collection("gateway")]
    public class ProductDatabaseTests
    {
        [Fact]
        public async Task UpdateCheckUnpacksTheDatabaseAndItsSettings()
        {
            // The settings name a portal folder per environment in the home folder; an empty one publishes nothing.
            var files = new FileExplorerService(null, NewHome());
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "SmartTool", "preprod"));
            var storage = new StorageService(new Dictionary<string, object>());
            var smartTool = new SmartToolService(files, new ArchiveService(), storage, new WebClientService()) { Configuration = SmartToolConfigurations.preprod };

            Assert.True(await smartTool.CheckXMLversion());

            Assert.True(storage.TryRead("CurrentAppDBVersion", out string version));
            Assert.Equal("1.0.12", version);
            var root = files.RootFolder.FullName;
            Assert.True(File.Exists(Path.Combine(root, "Configurations", "IRCP", "20-1", "IRCP_20-1_eeprom.xml")));
            Assert.Equal(Path.Combine(root, "Shared", "Factory", "IRNITOO_0A1B2C_template.clu"), files.SearchFileByName("IRNITOO*0A1B2C*template*").FullName);
        }

        [Fact]
        public async Task SavedNfcConfigurationDecodesToTheDocumentedMemory()
        {
            var files = new FileExplorerService(null, NewHome());
            files.CopyResourcesFileFromAssembly();
            var nfc = new NfcCommunicationService(null);
            var equipment = Equipment(files, nfc);
            var configuration = new byte[80];
            configuration[0] = 80;
            new byte[] { 10, 1, 168, 192 }.CopyTo(configuration, 4);
            Convert.FromHexString("20010DB8000000000000000000000001").CopyTo(configuration, 8);
            Encoding.ASCII.GetBytes("1234").CopyTo(configuration, 24);
            Encoding.ASCII.GetBytes("Hall A").CopyTo(configuration, 32);
            var commissioning = new byte[164];
            Encoding.ASCII.GetBytes("SN000042").CopyTo(commissioning, 0);
            Encoding.ASCII.GetBytes("0004A3010203").CopyTo(commissioning, 24);
            var saved = new ContextSerialization(ApplicationKey.Nfc, "062500", "1.0")
            {
                Values = new Dictionary<string, string>(),
                NfcContext = new SerializableNfcContext
                {
                    AllocationsHeader = new SerializableCluster { StartingBlock = 0, RawContent = new byte[] { 0, 3, 0, 0 } },
                    Allocations = new SerializableCluster { StartingBlock = 1, RawContent = new byte[] { 1, 0, 7, 0, 12, 0, 0, 0x02, 3, 0, 19, 0, 20, 0, 0, 0x06, 5, 0, 39, 0, 41, 0, 0, 0x06 } },
                    Clusters = new Dictionary<ClusterType, SerializableCluster>
                    {
                        [ClusterType.Identification] = new SerializableCluster { StartingBlock = 7, RawContent = Encoding.ASCII.GetBytes("NFCID01|PN062500|ID1234|SW1.0|MAC0004A3010203|||") },
                        [ClusterType.Configuration] = new SerializableCluster { StartingBlock = 19, RawContent = configuration },
                        [ClusterType.Commissionning] = new SerializableCluster { StartingBlock = 39, RawContent = commissioning },
                    }
                }
            };
            var file = new FileInfo(Path.Combine(files.RootFolder.FullName, "saved.clu"));
            File.WriteAllText(file.FullName, JsonConvert.SerializeObject(saved));

            equipment.SetupProduct(file);

            var product = (NfcProduct)equipment.ProductSettings.ConfigurationProduct;
            Assert.Equal("1234", equipment.GetIdentificationValue(product.Display.MainTitles[0].Identifications.Single()));
            Assert.Equal(DataType.WEBVIEW, product.Display.MainTitles[1].Commands.Single().DataType);
            var clusters = product.Eeprom.Clusters;
            var read = new Dictionary<string, string>();
            foreach (var p in clusters.Configuration.ConfigurationClusterParameters.Concat(clusters.Commissioning.CommissioningClusterParameters))
            {
                var content = await nfc.RequestClusterValue(null, int.Parse(p.StartBlocAddress), int.Parse(p.StartByteAddress), int.Parse(p.Length) / 8);
                Assert.True(equipment.TryReadValue(p, content, out var value));
                read[p.Name] = value;
            }
            Assert.Equal(("80", "3232235786", "20010DB8000000000000000000000001", "1234", "Hall A", ""),
                (read["ID_DIM_LEVEL"], read["ID_IPV4"], read["ID_IPV6"], read["ID_SIM_CODE"], read["ID_TELECO_NAME"], read["ID_ELIOT"]));
            Assert.Equal(("SN000042", "0004A3010203", ""), (read["ID_PRODUCT_SERIAL_NUMBER"], read["ID_MAC_ADDRESS"], read["ID_ELIOT_PRIMARY_KEY"]));
        }

        [Fact]
        public void RepeatedAndUnknownParametersOfAProductAreSettled()
        {
            Parameter P(string name, string parent = null) => new Parameter { Name = name, Parent = parent, IfParentValue = "1" };
            var main = new MainTitle { Name = "MAIN" };
            main.Parameters.AddRange(new[] { P("ID_A"), P("ID_B", "ID_X"), P("ID_B", "ID_Y") });
            main.Identifications.Add(P("ID_REF"));
            var secondary = new SecondaryTitle { Name = "SECOND" };
            secondary.Parameters.Add(P("ID_A"));
            main.SecondaryTitles.Add(secondary);
            var product = new NfcProduct { Display = new Display(), LanguageItems = new List<LanguageItem>() };
            product.Display.MainTitles.Add(main);

            product.SetAllParameters();
            product.CheckDoubleParameters();
            product.SetData();

            // Copies in one title become one with both parents; copies in two titles stay apart.
            Assert.Equal("ID_X&ID_Y", main.Parameters.Single(p => p.Name == "ID_B").Parent);
            Assert.Single(secondary.Parameters);
            // Without an EEPROM nothing has memory: the parameters are hidden, the identification has no value.
            Assert.False(main.Parameters[0].Display);
            Assert.Null(main.Identifications[0].Value);
        }

        private static EquipmentConfigurationService Equipment(FileExplorerService files, NfcCommunicationService nfc) =>
            new EquipmentConfigurationService(null, new XmlParserService(files), new EquipmentConfigurationContextSerializer(nfc), new TimeSchedulerService(), new UserService());

        /// <summary>
        /// The app's own library root (the personal folder) in a new home folder.
        /// </summary>
        private static RootFolderLocatorService NewHome()
        {
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
            // The personal folder exists, as on a phone.
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            return new RootFolderLocatorService();
        }
    }
}
