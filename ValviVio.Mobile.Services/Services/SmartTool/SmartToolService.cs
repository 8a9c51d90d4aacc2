/*
 * Keeps the local device configuration content up to date through a DistCloud portal.
 * CheckXMLversion first makes sure the configuration bundled in the app assembly is in place,
 * copying it when the stored app DB marker differs. It then registers an installation description
 * and asks the portal for a software update. When a URL comes back, it clears the configuration
 * content, downloads a tar.gz, unpacks the tar and then the zip it contains, and records the
 * version from meta.xml and the expert code from expert.json. It finishes by removing the archive
 * and the Content folder. If the download or any step after it fails, the bundled files are
 * restored. The field _version is set while building the installation description and later names
 * the saved archive, so these steps must run in that order within one call.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Services.Archive;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Services.Storage;
using ValviVio.Mobile.Services.Services.WebClient;
using DistCloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValviVio.Mobile.Services.Services.SmartTool
{
    public class SmartToolService : ISmartToolService
    {
        private const string SchedulerKey = "scheduler";
        private const string DrupalKey = "register";
        private const string DispatcherKey = "dispatcher";
        private const string ModelReference = "088240";
        private const string Brand = "LG";
        private const string Platform = "1.0";
        private const string DefaultVersion = "1.0.0";
        private const string MetaFile = "meta.xml";
        private const string XMLMetaTagForVersion = "version";
        private const string ContentNameFile = "Content";
        private const string ExpertFile = "expert.json";
        private const string ExpertCode = "expert";
        private const string OldGenBlockFile = "OldGenBlock.csv";

        private readonly IStorageService _storageService;
        private readonly IArchiveService _archiveService;
        private readonly IFileExplorerService _fileExplorerService;
        private readonly IWebClientService _webClientService;
        /// <summary>
        /// The random fallback identifier is stored under MacStorageKey, so the same value is sent
        /// to the portal on every later run.
        /// </summary>
        private string _version;
        private string _macAdress = "01:04:74:00:00:01";
        private SmartToolConfigurations _configuration = SmartToolConfigurations.prod;



        public SmartToolService(IFileExplorerService fileExplorerService, IArchiveService archiveService, IStorageService storageService, IWebClientService webClientService)
        {
            _storageService = storageService;
            _archiveService = archiveService;
            _fileExplorerService = fileExplorerService;
            _webClientService = webClientService;

        }

        /// <summary>
        /// The setter persists the chosen configuration under "SmartToolConfiguration" before
        /// updating the field. The getter only returns the field, so reading from storage at
        /// startup is left to callers.
        /// </summary>
        public SmartToolConfigurations Configuration
        {
            get { return _configuration; }
            set
            {
                _storageService.AddOrUpdateProperty("SmartToolConfiguration", value.ToString());
                _configuration = value;
            }
        }

        /// <summary>
        /// Always runs the bundled-file check first, so a failed portal update still leaves usable
        /// configuration content. The result is false only when the portal exchange throws.
        /// </summary>
        public async Task<bool> CheckXMLversion(bool isForced = false)
        {
            await ExtractFileFromAssembly(false);
            return await UpdateFromSmartTool(isForced);
        }

        /// <summary>
        /// The bundled files are copied when the stored CurrentAppDBVersion is missing, differs
        /// from the marker written below, or reset is true. The same marker is then written to both
        /// VersionStorageKey and CurrentAppDBVersion, so the next call with reset false skips the
        /// copy. After a reset the method also waits five seconds.
        /// </summary>
        private async Task ExtractFileFromAssembly(bool reset = false)
        {
            if (!_storageService.TryRead("CurrentAppDBVersion", out string currentAppDbVersion) ||
                !currentAppDbVersion.Equals("1.0.12") || reset)
            {
                await _fileExplorerService.DeleteConfigurationContent();
                _fileExplorerService.CopyResourcesFileFromAssembly();
                _fileExplorerService.CopyNewBinaryFile();
                _storageService.AddOrUpdateProperty("VersionStorageKey", "1.0.12");
                _storageService.AddOrUpdateProperty("CurrentAppDBVersion", "1.0.12");
            }

            if (reset)
            {
                await Task.Delay(5000);

            }
        }

        /// <summary>
        /// An empty or null URL is treated as "no update" and still returns true. Exceptions from
        /// portal setup or registration return false. Download catches its own failures, so a
        /// failed download also returns true.
        /// </summary>
        private async Task<bool> UpdateFromSmartTool(bool isForced)
        {
            try
            {
                // The enum name, for example prod, selects the section of the embedded
                // SmartTool.json to read.
                var distPortal = CreateDistPort(Configuration.ToString());

                var updateUrl = _webClientService.GetUrlFromSmartToolConfiguration(distPortal, GetInstallation(isForced));
                if (!string.IsNullOrEmpty(updateUrl))
                {
                    // The existing configuration content is deleted before the download starts. On
                    // a failed download, Download restores it by re-extracting the bundled files.
                    await _fileExplorerService.DeleteConfigurationContent();
                    await Download(updateUrl);
                }

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Reads the embedded SmartTool.json and takes the section named by dist. From it, the
        /// dispatcher URL becomes the technical URLs, the scheduler URL becomes SchedulerUrl and
        /// the register URL becomes DrupalUrl. If the section or a key is missing, the lookups
        /// throw. UpdateFromSmartTool catches that and returns false.
        /// </summary>
        private DistPortal CreateDistPort(string dist = "int")
        {
            var d = JObject.Parse(_fileExplorerService.ReadStringFileFromAssemblyFile("ValviVio.Mobile.Services.Config.SmartTool.json"))[dist];

            var receivedTechnicalUrl = d.SelectToken(DispatcherKey).Value<string>();
            var schedulerUrl = d.SelectToken(SchedulerKey).Value<string>();
            var registerUrl = d.SelectToken(DrupalKey).Value<string>();
            var distPortal = new DistPortal(false) { SchedulerUrl = schedulerUrl, DrupalUrl = registerUrl };
            try
            {
                distPortal.UpdateTechnicalUrls(receivedTechnicalUrl);
            }
            catch
            {
                System.Console.WriteLine("distPortal Smart tool exception");
                throw;
            }

            return distPortal;
        }



        /// <summary>
        /// Any failure in downloading, unpacking, validating or reading settings triggers a full
        /// reset from the assembly, which ends with a five-second delay.
        /// </summary>
        private async Task Download(string url)
        {
            try
            {
                var result = await _webClientService.DownloadFromUrlAsync(url);
                await SaveFileAndValidate(result);
            }
            catch
            {
                await ExtractFileFromAssembly(true);
            }
        }

        /// <summary>
        /// The archive is saved as "&lt;version&gt;.tar.gz", using the _version read in
        /// GetInstallation. The tar is extracted into the root folder, then the first .zip found
        /// there is extracted into the same folder. Version and expert settings are read only after
        /// both extractions. Their errors propagate to Download, but a cleanup failure is only
        /// logged.
        /// </summary>
        private async Task SaveFileAndValidate(byte[] result)
        {
            var filePath = _fileExplorerService.SaveDownloadedZip(_version + ".tar.gz", result);
            _archiveService.ExtractTar(filePath, _fileExplorerService.RootFolder.FullName ?? "");
            var zipFile = _fileExplorerService.SearchFileByName("*.zip");
            _archiveService.ExtractZip(zipFile.FullName, _fileExplorerService.RootFolder.FullName ?? "", true, false);

            ValidateVersion();
            await UpdateSettings();
            try
            {
                ClearDownLoadFile(filePath);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Something want wrong");
            }
        }

        /// <summary>
        /// Finds the saved archive by its full path and the folder named Content by name among the
        /// explorer's current entries, then deletes both.
        /// </summary>
        private void ClearDownLoadFile(string tarPath)
        {
            var tarFile = _fileExplorerService.GetCurrentFiles().Find(d => d.FullName.Equals(tarPath));
            _fileExplorerService.DeleteFile(tarFile);
            var contentFolder = _fileExplorerService.GetCurrentFolders().Find(d => d.Name.Equals(ContentNameFile));
            _fileExplorerService.DeleteFolder(contentFolder);
        }

        /// <summary>
        /// The expert code is stored only when expert.json has a non-null "expert" value. Errors
        /// while opening or parsing the file are silently ignored, leaving any previously stored
        /// code in place.
        /// </summary>
        private async Task UpdateSettings()
        {
            var fileInfo = _fileExplorerService.SearchFileByName(ExpertFile);

            try
            {
                using (var streamReader = fileInfo.OpenText())
                using (var jsonReader = new JsonTextReader(streamReader))
                {
                    var jsonObject = await JObject.ReadFromAsync(jsonReader);
                    var expertProperty = jsonObject[ExpertCode]?.Value<string>();
                    if (expertProperty != null)
                    {
                        _storageService.AddOrUpdateProperty("ExpertCode", expertProperty);
                    }
                }

            }
            catch (Exception e)
            {

            }

        }
        /// <summary>
        /// Loads meta.xml with external resolution turned off and keeps the text of the last
        /// "version" element. For example, with two such elements "2.1" and "2.3", "2.3" is stored.
        /// If no element is found or the text is empty, VersionStorageKey keeps its earlier value.
        /// </summary>
        private void ValidateVersion()
        {
            var xmlFile = _fileExplorerService.SearchFileByName(MetaFile);

            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(xmlFile.FullName);

            var xmlList = doc.GetElementsByTagName(XMLMetaTagForVersion);
            var testedValue = string.Empty;
            for (var i = 0; i < xmlList.Count; i++)
            {
                testedValue = xmlList[i].InnerXml;
            }
            if (!string.IsNullOrEmpty(testedValue))
            {
                _storageService.AddOrUpdateProperty("VersionStorageKey", testedValue);
            }
        }

        /// <summary>
        /// Builds a one-product installation description named after ModelReference. Reading
        /// VersionStorageKey here fills the shared _version that later names the downloaded
        /// archive; when the key is absent, DefaultVersion is used. A forced check reports
        /// DefaultVersion to the portal instead of the stored version.
        /// </summary>
        private InstallationDescription GetInstallation(bool isForced = false)
        {
            var result = new InstallationDescription
            {
                installation_name = ModelReference,
                products = new System.Collections.Generic.List<ProductCalberix>()
            };

            var product = new ProductModel(ModelReference, Brand, Platform);

            if (!_storageService.TryRead("VersionStorageKey", out _version))
            {
                _version = DefaultVersion;
            }

            if (!_storageService.TryRead("MacStorageKey", out _macAdress))
            {
                _macAdress = GenerateNewMacAdress();
                _storageService.AddOrUpdateProperty("MacStorageKey", _macAdress);

            }

            var soft = new ProductSoftware(isForced ? DefaultVersion : _version);

            var entry = new ProductCalberix(_macAdress, product, soft);

            result.products.Add(entry);

            return result;
        }

        /// <summary>
        /// Builds six random bytes as two-digit uppercase hex joined by colons, for example
        /// "3C:07:A1:5E:00:B2". Random.Next(0, 255) has an exclusive upper bound, so each byte
        /// ranges from 00 to FE.
        /// </summary>
        private string GenerateNewMacAdress()
        {
            var rd = new Random();
            var macBytes = new[]
            {
                rd.Next(0, 255).ToString("X2"),
                rd.Next(0, 255).ToString("X2"),
                rd.Next(0, 255).ToString("X2"),
                rd.Next(0, 255).ToString("X2"),
                rd.Next(0, 255).ToString("X2"),
                rd.Next(0, 255).ToString("X2")

            };
            var result = string.Join(":", macBytes);
            return result;
        }
    }
}
