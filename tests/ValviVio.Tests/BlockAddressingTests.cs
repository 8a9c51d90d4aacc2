using System;
using System.IO;
using System.Linq;
using System.Text;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.FileExplorer;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// Emergency-light (BAES) block addressing from the menu: one block directly, or a site's list.
    /// </summary>
    [Collection("gateway")]
    public class BlockAddressingTests
    {
        private const string NewGenerationBlock = "{'name':'Calberix-SIM','pin':'123456','product':{'key':2,'nitoo':{'39':12}}}";
        private const string OldGenerationBlock = "{'name':'Calberix-SIM','pin':'123456','product':{'key':3}}";

        [Fact]
        public void OneBlockIsAssignedInterrogatedAndErased()
        {
            OpenBlockAddressing(NewGenerationBlock);
            App.Do("tap Direct addressing");

            var screen = App.Do("type DirectAddressingPage_TimerNitooValueLbl 1023");
            Assert.Contains("The address is out of range.", screen);
            Assert.Contains("#DirectAddressingPage_AttributionBtn (disabled)", screen);

            App.Do("type DirectAddressingPage_TimerNitooValueLbl 5");
            App.Do("tap DirectAddressingPage_AttributionBtn");
            Assert.Contains("alert: Addressed: The address was assigned.", App.Do("wait 2"));
            Assert.Equal(5, (int)App.Gateway.State["product"]["nitoo"]["39"]);
            // Old generation first: attribution of address 5 (low bits 01, so with parity), then its sum.
            Assert.Contains(App.Gateway.Received, f => f.SequenceEqual(new byte[] { 0, f[1], 3, 0x7F, 0, 0x0D, 0x01, 0x0E }));

            App.Do("answer OK");
            App.Do("tap DirectAddressingPage_InterrogationBtn");
            Assert.Contains("alert: Addressed: The address was set.", App.Do("wait 2"));

            App.Do("answer OK");
            App.Do("tap DirectAddressingPage_EraseBtn");
            Assert.Contains("alert: Addressed: The address was erased.", App.Do("wait 2"));
            Assert.Equal(1023, (int)App.Gateway.State["product"]["nitoo"]["39"]);
        }

        [Fact]
        public void SiteListIsAddressedSavedAndReopened()
        {
            OpenBlockAddressing(OldGenerationBlock);
            var csv = Path.Combine(App.Library, "site.csv");
            File.WriteAllText(csv, "ADRESSE;ZONE;NUMERO;REFERENCE;INFORMATION\n5;Hall;1;OG1001;entrance\n300;Office;2;NG5000;desk\n");
            App.Do("tap Addressing by list");
            App.Do("tap Load an addressing file");
            Assert.Contains("[1] + |   | Office | 1 block -  | 0 block addressed", App.Do("file " + csv));

            // The old-generation block in front: the frame is sent, the user says it took.
            App.Do("pick AddressingByListPage_AddressingList 0");
            App.Do("tap [1] •");
            Assert.Contains("alert: Direct addressing: The block is addressed.", App.Do("wait 1"));
            Assert.Contains("Hall | 1 block -  | 1 block addressed", App.Do("answer Yes"));
            Assert.Equal(5, (int)App.Gateway.State["product"]["block"]);

            // Then a new-generation block is put in front of the gateway.
            File.WriteAllText(Environment.GetEnvironmentVariable("VALVIVIO_GATEWAY"), NewGenerationBlock);
            App.Do("pick AddressingByListPage_AddressingList 0");
            App.Do("pick AddressingByListPage_AddressingList 1");
            App.Do("tap [2] •");
            Assert.Contains("Office | 1 block -  | 1 block addressed", App.Do("wait 2"));
            Assert.Equal(300, (int)App.Gateway.State["product"]["nitoo"]["39"]);

            App.Do("tap Save");
            App.Do("tap Save here");
            // The save returns to the list, titled with the new file, which its next Save overwrites.
            var saved = App.Do("tap EquipmentConfigurationPage_SetNameActionButton");
            Assert.Contains("== site.bclu ==", saved);
            Assert.Contains("Configuration saved", saved);
            var lines = File.ReadAllLines(Path.Combine(App.Library, "ValviVio", "site.bclu"), Encoding.Latin1);
            Assert.Equal("ADRESSE;ZONE;NUMERO;REFERENCE;INFORMATION;ISADDRESSED;LASTUPDATE", lines[0]);
            Assert.StartsWith("300;Office;2;NG5000;desk;True;", lines[2]);

            File.Delete(Path.Combine(App.Library, "ValviVio", "site.bclu"));
            App.Do("tap Save");
            Assert.Equal(new[] { "site.bclu" }, Directory.GetFiles(Path.Combine(App.Library, "ValviVio")).Select(Path.GetFileName));

            App.Do("back");
            App.Do("tap Load the saved addressing");
            var reopened = App.Do("pick SitesPage_ItemsList 0");
            Assert.Contains("== site.bclu ==", reopened);
            Assert.Contains("Hall | 1 block -  | 1 block addressed", reopened);
        }

        [Fact]
        public void OldGenerationFrameCarriesTheAddressAndItsSum()
        {
            // 0x0105: low bits 01 (parity 0x04), next bits 000001 with the high byte's 01 on top.
            Assert.Equal(new byte[] { 0, 0x21, 3, 0x7F, 0, 0x0D, 0x41, 0x4E },
                new OldGenerationAddressingMessage(0x0105, DirectAddressingType.Attribution).GetBytes(1).ToArray());
            // 1022: low bits 10 (parity), then 0xFF; the sum keeps its low 8 bits. 3: low bits 11, no parity.
            Assert.Equal(new byte[] { 0x26, 0xFF, 0x25 },
                new OldGenerationAddressingMessage(1022, DirectAddressingType.Interrogation).GetBytes(1).Skip(5).ToArray());
            Assert.Equal(new byte[] { 0x13, 0x00, 0x13 },
                new OldGenerationAddressingMessage(3, DirectAddressingType.Erase).GetBytes(1).Skip(5).ToArray());
        }

        /// <summary>
        /// LVS2 columns are found by name in any order, others ignored; the status columns of a
        /// .bclu are optional, its date read back in UTC.
        /// </summary>
        [Fact]
        public void ListColumnsReadByName()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "site.csv");
            File.WriteAllText(file, "ZONE;INFORMATION;ADRESSE;REFERENCE;NUMERO;CIRCUIT;ISADDRESSED;LASTUPDATE\n"
                + "Hall;entrance;700;OG1002;4;C1;True;2024-03-01T08:30:00.0000000Z\nHall;;12;NG5000;5;C1;False\n");

            var items = new LVS2FileReaderService().GetBAESAdressingItemsFromFile(new FileData(new FileInfo(file)));

            Assert.Equal((700, "Hall", "4", "OG1002", "entrance", true), (items[0].Adresse, items[0].Zone, items[0].Numero, items[0].Reference, items[0].Information, items[0].IsAddressed));
            Assert.Equal(new DateTime(2024, 3, 1, 8, 30, 0, DateTimeKind.Utc), items[0].LastUpdate);
            Assert.Equal(DateTimeKind.Utc, items[0].LastUpdate.Value.Kind);
            Assert.Equal((12, false, (DateTime?)null), (items[1].Adresse, items[1].IsAddressed, items[1].LastUpdate));
        }

        private static void OpenBlockAddressing(string gateway)
        {
            App.Start(gateway);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Do("tap Select a gateway");
            App.Do("tap Block addressing");
        }
    }
}
