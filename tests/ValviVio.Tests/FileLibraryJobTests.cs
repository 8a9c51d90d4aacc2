using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using ValviVio.Mobile.Services.Models.FileExplorer;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// The file library (scan screen, Load settings): my folders by site, building, floor and space,
    /// the shared templates, favourites; organising them; importing .zclu archives.
    /// </summary>
    [Collection("gateway")]
    public class FileLibraryJobTests
    {
        private const string Gateway = "{'name':'Calberix-SIM','pin':'123456','firmware':'1.4.0','battery':3,'product':{'key':2,'reference':'0A1B2C120000'}}";

        private static string Mine => Path.Combine(App.Library, "ValviVio");

        [Fact]
        public void LibraryIsBrowsedAndOrganised()
        {
            Connect();
            Directory.CreateDirectory(Path.Combine(Mine, "Lyon", "B1", "F1", "S1"));
            File.WriteAllText(Path.Combine(Mine, "Lyon", "B1", "F1", "S1", "a.clu"), "{}");
            File.WriteAllText(Path.Combine(Mine, "Lyon", "site.clu"), "{}");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(App.Library, "Favorites")).FullName, "m.mclu"), "{}");
            Assert.Contains("[0] • | Lyon", App.Do("tap ScanProductPage_LoadSettingsBtn"));

            App.Do("pick SitesPage_ItemsList 0");
            App.Do("pick BuildingsPage_ItemsList 0");
            App.Do("pick FloorsPage_ItemsList 0");
            Assert.Contains("[0] a |", App.Do("pick SpacesPage_ItemsList 0"));
            for (var i = 0; i < 4; i++) App.Do("back");

            var screen = App.Do("tap SitesPage_SharedFoldersButton");
            Assert.DoesNotContain("SitesPage_DeleteFileButton", screen);
            Assert.DoesNotContain("New site", App.Do("tap SitesPage_MenuBtn"));
            Assert.Contains("IRNITOO_0A1B2C_template", App.Do("pick SitesPage_ItemsList 0"));
            App.Do("back");
            Assert.Contains("[0] m |", App.Do("tap SitesPage_MacroFoldersButton"));
            App.Do("tap SitesPage_MyFoldersButton");

            App.Do("tap SitesPage_MenuBtn");
            App.Do("tap SitesPage_CreateFolderButton");
            Assert.Contains("toast: The name is invalid.", App.Do("tap SitesPage_SetNameActionButton"));
            App.Do("type \"New name\" Paris");
            Assert.Contains("[1] • | Paris", App.Do("tap SitesPage_SetNameActionButton"));

            App.Do("tap FloorsPage_FileCheckBox");
            App.Do("tap SitesPage_DuplicateFolderButton");
            Assert.True(File.Exists(Path.Combine(Mine, "Lyon - Copy", "B1", "F1", "S1", "a.clu")));

            App.Do("tap SitesPage_MenuBtn");
            Assert.Contains("[0] • | Paris", App.Do("tap SitesPage_SortButton"));
            App.Do("tap FloorsPage_FileCheckBox");
            App.Do("tap SitesPage_RenameFolderButton");
            App.Do("type \"New name\" Rome");
            Assert.Contains("[0] • | Rome", App.Do("tap SitesPage_SetNameActionButton"));

            // In Lyon: select all, untick the building, move the file left ticked into Rome.
            App.Do("pick SitesPage_ItemsList 2");
            App.Do("tap BuildingsPage_MenuBtn");
            App.Do("tap BuildingsPage_SelectAllButton");
            App.Do("tap FloorsPage_FileCheckBox");
            screen = App.Do("tap BuildingsPage_MoveFileButton");
            App.Do("pick MovePopin_FolderMoveFileList " + Regex.Match(screen, @"\[(\d+)\]  - Rome ").Groups[1].Value);
            App.Do("tap MovePopin_MoveFileActionButton");
            Assert.True(File.Exists(Path.Combine(Mine, "Rome", "site.clu")));

            App.Do("back");
            App.Do("tap FloorsPage_FileCheckBox");
            App.Do("tap SitesPage_DeleteFileButton");
            Assert.DoesNotContain("Rome", App.Do("answer OK"));
            Assert.Equal(new[] { "Lyon", "Lyon - Copy" }, Directory.GetDirectories(Mine).Select(Path.GetFileName).Order());
        }

        [Fact]
        public void SharedArchiveIsImportedAtItsLevelWithoutOverwriting()
        {
            Connect(Zclu(ConfigurationDeepness.Building, "ValviVio/Nice/B1/a.clu"));
            var lyon = Directory.CreateDirectory(Path.Combine(Mine, "Lyon", "B1")).Parent.FullName;
            var shared = "file " + Path.Combine(App.Home, "Download", "archive.zclu");
            App.Do("tap ScanProductPage_LoadSettingsBtn");

            App.Do("tap SitesPage_MenuBtn");
            App.Do("tap BuildingsPage_OpenFile");
            Assert.Contains("alert: The file cannot be loaded: This archive holds a configuration for the building level.", App.Do(shared));
            App.Do("answer OK");

            App.Do("pick SitesPage_ItemsList 0");
            App.Do("tap BuildingsPage_MenuBtn");
            App.Do("tap BuildingsPage_OpenFile");
            Assert.Contains("[1] • | B1(1)", App.Do(shared));
            Assert.True(File.Exists(Path.Combine(lyon, "B1(1)", "a.clu")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(lyon, "B1")));
            Assert.Equal(new[] { "Lyon" }, Directory.GetDirectories(Mine).Select(Path.GetFileName));
        }

        /// <summary>
        /// A name with a character out of the allowed set, or one already in the folder, is
        /// refused like the empty one.
        /// </summary>
        [Fact]
        public void InvalidOrTakenNamesAreRefused()
        {
            Connect();
            Directory.CreateDirectory(Path.Combine(Mine, "Lyon"));
            App.Do("tap ScanProductPage_LoadSettingsBtn");
            App.Do("tap SitesPage_MenuBtn");
            App.Do("tap SitesPage_CreateFolderButton");
            foreach (var name in new[] { "Lyon/2", "Lyon" })
            {
                App.Do("type \"New name\" " + name);
                Assert.Contains("toast: The name is invalid.", App.Do("tap SitesPage_SetNameActionButton"));
            }
            Assert.Single(Directory.GetDirectories(Mine));
        }

        private static void Connect(string share = null)
        {
            App.Start(Gateway, share);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Do("tap Select a gateway");
        }

        /// <summary>
        /// An archive as the library shares one: definition.json with its level, then the folders
        /// from "ValviVio" down, each entry holding "{}".
        /// </summary>
        private static string Zclu(ConfigurationDeepness level, params string[] files)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "archive.zclu");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (var (name, text) in files.Select(f => (f, "{}")).Append(("definition.json", $"{{\"FileLevel\":{(int)level}}}")))
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(text);
            return path;
        }
    }
}
