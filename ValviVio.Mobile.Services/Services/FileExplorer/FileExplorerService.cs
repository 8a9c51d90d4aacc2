/*
 * Manages a file tree under a root folder supplied by the root locator service. It lists, creates,
 * renames, copies, moves and deletes files and folders, unpacks embedded assembly resources into
 * that tree, and writes semicolon-delimited CSV files. Most operations act on the mutable
 * CurrentFolder, and private helpers move it with NavigateToRootFolder and NavigateToFolder before
 * creating anything, so the order of navigation calls decides where output lands. The constructor
 * runs Initialize, which sets RootFolder and CurrentFolder only when the locator returns a
 * non-empty path; otherwise both stay null. Name collisions are resolved by appending counters
 * before writing.
 */
using System;
using System.Collections.Generic;
using ValviVio.Mobile.Services.CustomExceptions;
using ValviVio.Mobile.Services.Enums.FileExplorer;
using ValviVio.Mobile.Services.Helpers;
using ValviVio.Mobile.Services.Services.BAES;
using CsvHelper;
using CsvHelper.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
    public class FileExplorerService : IFileExplorerService
    {
        public const string ConfigurationsDirectoryName = "ValviVio";

        /// <summary>
        /// Keys looked up by ComputeAction in the navigation data dictionary.
        /// </summary>
        const string CompareConfigurationKey = "CompareConfiguration";
        const string SaveAsConfigurationKey = "SaveAsConfiguration";

        /// <summary>
        /// Receives the XML resources unpacked by CopyResourcesFileFromAssembly and is the folder
        /// SearchAllXMLFile searches; GetTraductionFile hardcodes the same folder name in its path.
        /// </summary>
        const string XMLDirectoyName = "Configurations";
        const string SharedDirectoryName = "Shared";
        const string FavoriteDirectoryName = "Favorites";
        const string TranslationFileName = "Translation.xml";
         const string OldGenBlockFilename = "OldGenBlock.csv";

        readonly IRootFolderLocatorService _rootLocator;
        private readonly IDevTestService _devTestService;

        /// <summary>
        /// When null, the Assembly property falls back to the assembly that contains this class.
        /// </summary>
        Assembly _assembly;
        /// <summary>
        /// Caches the translation file after the first successful lookup in GetTraductionFile.
        /// </summary>
        FileInfo _translationFile;

        public FileExplorerService(IDevTestService devTestService, IRootFolderLocatorService rootLocator)
        {
            _devTestService = devTestService;
            _rootLocator = rootLocator;
            Initialize();
        }

        public DirectoryInfo RootFolder { get; set; }

        public DirectoryInfo CurrentFolder { get; set; }

        public DirectoryInfo ConfigurationFolder
        { 
            // GetDirectories returns only direct children with this name; indexing with [0] throws
            // IndexOutOfRangeException when the folder does not exist yet.
            get => RootFolder.GetDirectories(ConfigurationsDirectoryName)[0]; 
        }

        public DirectoryInfo TemplateFolder
        {
            get => RootFolder.GetDirectories(SharedDirectoryName)[0];
        }

        public DirectoryInfo FavoriteFolder
        {
            get => RootFolder.GetDirectories(FavoriteDirectoryName)[0];
        }

        public Assembly Assembly
        {
            // Setting another assembly changes where every resource read and copy in this class
            // comes from.
            get => _assembly == null ? typeof(FileExplorerService).GetTypeInfo().Assembly : _assembly;
            set => _assembly = value;
        }

        public List<DirectoryInfo> GetAllFolders(string folderName)
        {
            // string.Equals is ordinal and case-sensitive; if no direct child of root matches,
            // firstFolder is null and the result is a one-element list holding null, because
            // GetSubFolders returns an empty list for null.
            DirectoryInfo firstFolder = RootFolder.GetDirectories().ToList().Find(d => d.Name.Equals(folderName));
            List<DirectoryInfo> folders = new List<DirectoryInfo> { firstFolder };
            folders.AddRange(GetSubFolders(firstFolder));

            return folders;
        }

        public List<DirectoryInfo> GetCurrentFolders()
        {
            return CurrentFolder.GetDirectories().Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).ToList();
        }

        public List<FileInfo> GetCurrentFiles()
        {
            // Hidden files are excluded here, and every collision check built on this method
            // ignores them too.
            return CurrentFolder.GetFiles("*.*", SearchOption.TopDirectoryOnly).Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).ToList();
        }

        public List<FileInfo> GetCurrentFiles(params string[] extensions)
        {
            List<FileInfo> files = new List<FileInfo>();
            foreach (string ext in extensions)
            {
                // Each extension becomes a pattern such as "*.clu"; a file matching several of the
                // given patterns is added once per match.
                files.AddRange(CurrentFolder.GetFiles("*" + ext , SearchOption.TopDirectoryOnly).Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).ToList());
            }
            return files;
        }

        public List<FileInfo> GetCurrentCLUFiles()
        {
            return CurrentFolder.GetFiles("*.clu", SearchOption.TopDirectoryOnly).Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).ToList();
        }

        public List<FileInfo> GetCurrentMCLUFiles()
        {
            return CurrentFolder.GetFiles("*.mclu", SearchOption.TopDirectoryOnly).Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).ToList();
        }

        public List<FileInfo> GetCurrentBCLUFiles()
        {
            return CurrentFolder.GetFiles("*.bclu", SearchOption.TopDirectoryOnly).Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).ToList();
        }

        public List<FileInfo> GetCurrentCLUAndMCLUFiles(bool andbclu = false)
        {
            // Result order is all .clu files, then .mclu, then .bclu when requested.
            var toReturn = GetCurrentCLUFiles();
            toReturn.AddRange(GetCurrentMCLUFiles());
            if(andbclu)
                toReturn.AddRange(GetCurrentBCLUFiles());
            return toReturn;
        }

        public DirectoryInfo CreateFolderInCurrentFolder(string newFolder)
        {
            // Directory.CreateDirectory returns the existing directory without error when the
            // folder already exists.
            return Directory.CreateDirectory(CurrentFolder.FullName + "/" + newFolder);
        }

        public void RenameFolder(DirectoryInfo directory, string newSiteName)
        {
            // Directory.Move throws if a folder with the new name already exists in the same
            // parent.
            Directory.Move(directory.FullName, directory.Parent.FullName + "/" + newSiteName);
        }

        public void RenameFile(FileInfo file, string newFileName)
        {
            File.Move(file.FullName, file.Directory.FullName + "/" + newFileName);
        }

        public void NavigateToFolder(DirectoryInfo folder)
        {
            CurrentFolder = folder;
        }

        public void Initialize()
        {
            // An empty locator path leaves RootFolder and CurrentFolder unset, and every later
            // member that reads them throws NullReferenceException.
            var path = _rootLocator.RootFolder;

            if (!string.IsNullOrEmpty(path))
            {
                // Creates the root folder if missing; the two properties get separate
                // DirectoryInfo instances.
                Directory.CreateDirectory(path);
                RootFolder = new DirectoryInfo(path);
                CurrentFolder = new DirectoryInfo(path);
            }
        }

        public void CreateFileInCurrentFolder(string newFileName, string content)
        {
            var path = Path.Combine(CurrentFolder.FullName, newFileName);

            // Carriage returns and line feeds are removed, so the saved text is a single line, and
            // the type-name text "System.Private.CoreLib" is rewritten to "mscorlib".
            // File.WriteAllText overwrites a file of the same name, so callers pick a free name
            // first.
            var buf = content.Replace("\r", string.Empty);
            buf = buf.Replace("\n", string.Empty);
            buf = buf.Replace("System.Private.CoreLib", "mscorlib");

            File.WriteAllText(path, buf);
        }

        public Stream GetStreamFromAssemblyWithPath(string path)
        {
             // GetManifestResourceStream returns null when no resource has this exact name.
             return Assembly.GetManifestResourceStream(path);
        }

        public void DeleteFile(FileInfo file)
        {
            File.Delete(file.FullName);
        }

        public void DuplicateFolder(DirectoryInfo directory, string copy)
        {
            // The escaped source path is matched literally, and Replace with count 1 swaps only
            // its first occurrence, rebasing each path: with source /r/A and destination /r/A -
            // copy, /r/A/x/f.clu becomes /r/A - copy/x/f.clu.
            var matchPattern = new Regex(Regex.Escape(directory.FullName));

            // GetNotExistName checks names against CurrentFolder's children but places the copy
            // under directory.Parent, so the two agree when the duplicated folder sits in
            // CurrentFolder.
            var destinationDir = Directory.CreateDirectory(GetNotExistName(directory, copy));
            // All subfolders are created before any file is copied, so every destination file has
            // its parent folder.
            foreach (var dirPath in Directory.GetDirectories(directory.FullName, "*",
                SearchOption.AllDirectories))
                Directory.CreateDirectory(matchPattern.Replace(dirPath, destinationDir.FullName, 1));

            // Copy all the files & Replaces any files with the same name
            foreach (var newPath in Directory.GetFiles(directory.FullName, "*.*",
                SearchOption.AllDirectories))
            {
                var dest = matchPattern.Replace(newPath, destinationDir.FullName, 1);
                File.Copy(newPath, dest, true);
            }
        }

        public void DuplicateFile(FileInfo file, string copy)
        {
            var extension = file.Extension;
            // Replace removes every occurrence of the extension text from the full path, not only
            // the trailing one.
            var fileName = file.FullName.Replace(extension, string.Empty);

            var destinationPath = fileName + " - " + copy;

            var count = 0;
            // Candidates are checked against CurrentFolder: /r/plan.clu with copy "copy" tries
            // /r/plan - copy.clu, then /r/plan - copy (1).clu, then (2).
            while (GetCurrentFiles().Exists(d => (d.FullName.Replace(extension, string.Empty)).Equals(destinationPath)))
            {
                count++;
                destinationPath = string.Format("{0} - {1} ({2})", fileName, copy, count);
            }

            // FileInfo.CopyTo without the overwrite flag throws if the target exists.
            file.CopyTo(destinationPath + extension);
        }

        public void DeleteFolder(DirectoryInfo folder)
        {
            if (Directory.Exists(folder.FullName))
            {
                // Deletes recursively; a missing folder is silently skipped.
                Directory.Delete(folder.FullName, true);
            }
        }

        public void MoveFileIntoFolder(FileInfo file, DirectoryInfo folder)
        {
            // The destination's file list is read once before the loop; names are compared
            // exactly.
            var currentFilesName = folder.GetFiles().ToList();

            var newFileName = file.Name;
            var fileSourceName = Path.GetFileNameWithoutExtension(file.FullName);
            var i = 0;
            while (currentFilesName.Any(d => d.Name.Equals(newFileName)))
            {
                i++;
                // The counter is inserted before the extension and built from the original stem:
                // plan.clu becomes plan1.clu, then plan2.clu.
                newFileName = $"{(fileSourceName)}{i}{file.Extension}";
            }

            File.Move(file.FullName, folder.FullName + "/" + newFileName);
        }

        public void MoveFolderIntoDestinationFolder(DirectoryInfo folderToMove, DirectoryInfo destinationFolder)
        {
            var currentFilesName = destinationFolder.GetDirectories().ToList();
            var newFolderName = folderToMove.Name;

            var i = 0;
            while (currentFilesName.Any(d => d.Name == newFolderName))
            {
                i++;
                // The counter is appended to the already-suffixed name, so Site becomes Site1,
                // then Site12, then Site123.
                newFolderName = $"{(newFolderName)}{i}";

            }

            Directory.Move(folderToMove.FullName, destinationFolder.FullName + "/" + newFolderName);
        }

        public void NavigateToRootFolder()
        {
            // A fresh DirectoryInfo is created, so later navigation never shares an instance with
            // RootFolder.
            CurrentFolder = new DirectoryInfo(RootFolder.FullName);
        }

        public bool SaveFileToFolder(string rootFolderName, string newFileName, string content)
        {
            // Only an empty name is rejected; unlike SaveAs, no character check is made.
            if (string.IsNullOrEmpty(newFileName))
            {
                return false;
            }

            NavigateToRootFolder();
            // Looks for a non-hidden direct child of root with this exact name and creates it when
            // absent.
            var folder = GetCurrentFolders().Find(d => d.Name.Equals(rootFolderName)) ??
                         CreateFolderInCurrentFolder(rootFolderName);
            NavigateToFolder(folder);
            CreateFileInCurrentFolder(ComputeFileNameCount(newFileName), content);
            // CurrentFolder ends at root whatever it was before the call.
            NavigateToRootFolder();
            return true;
        }

        public bool SaveAs(string newFileName, string content)
        {
            // Allows ASCII letters, digits, space, underscore, dot and the listed accented
            // letters; "a/b.clu" is rejected for its slash.
            var regex = new Regex(@"^[a-zA-Z0-9 _éèêàâÉÈÊÀÂ.]*$");

            // A name that is only an extension, such as ".clu", has an empty stem and is rejected.
            if (string.IsNullOrEmpty(Path.GetFileNameWithoutExtension(newFileName)) || regex.IsMatch(newFileName) == false)
            {
                return false;
            }

            // Unlike SaveFileToFolder, this writes into CurrentFolder without navigating.
            CreateFileInCurrentFolder(ComputeFileNameCount(newFileName), content); 
            return true;
        }

        public MenuConfigurationAction ComputeAction(Dictionary<string, object> data)
        {
            // A null dictionary or one without either key yields NoAction.
            if (data == null)
            {
                return MenuConfigurationAction.NoAction;
            }

            var action = MenuConfigurationAction.NoAction;

            if (data.ContainsKey(CompareConfigurationKey))
            {
                // The stored value must be boxed as the enum or its underlying integer type, or
                // this cast throws InvalidCastException.
                action = (MenuConfigurationAction)data[CompareConfigurationKey];
            }
            if (data.ContainsKey(SaveAsConfigurationKey))
            {
                // Checked second, so the save-as entry wins when both keys are present.
                action = (MenuConfigurationAction)data[SaveAsConfigurationKey];
            }

            return action;
        }

        public FileInfo FindFileByName(string fileName)
        {
            // Exact name match in CurrentFolder only; null when absent.
            FileInfo file = GetCurrentFiles().FirstOrDefault(f => (f.Name == fileName));
            return file;
        }

        public FileInfo SearchFileByName(string v)
        {
            // The argument is a search pattern that may hold wildcards; the whole root tree is
            // searched and the first match in enumeration order is returned.
            var files = RootFolder.GetFiles(v, SearchOption.AllDirectories);

            if(files.Length > 0 )
            {
                return files[0];
            }
            else
            {
                return null;
            }
        }

        public void CopyResourcesFileFromAssembly()
        {
            // Starts from root because the folders below are created in CurrentFolder.
            NavigateToRootFolder();

            // Shared must exist before the loop, because TemplateFolder indexes into its lookup.
            CreateFolderInCurrentFolder(SharedDirectoryName);
            CreateFolderInCurrentFolder(FavoriteDirectoryName);

            var xmlDir = CreateFolderInCurrentFolder(XMLDirectoyName);

            foreach (string path in Assembly.GetManifestResourceNames())
            {
                // Resources are routed by substring of their names: translation file, then the
                // block CSV, then listed extensions; resources matching none are not copied.
                if (path.Contains(TranslationFileName))
                {
                    Directory.CreateDirectory(Path.Combine(RootFolder.FullName, XMLDirectoyName, "Translation"));
                    using (FileStream fs = File.Create(Path.Combine(RootFolder.FullName, XMLDirectoyName, "Translation", TranslationFileName)))
                    {
                        Assembly.GetManifestResourceStream(path).CopyTo(fs);
                    }
                }
                else if (path.Contains(OldGenBlockFilename))
                {
                    // The CSV goes to a Setting folder under root, outside the folders created
                    // above.
                    CopyResourceFile(OldGenBlockFilename, Path.Combine(RootFolder.FullName, "Setting"), path);

                }
                else if (path.Contains(".xml") || path.Contains(".png") || path.Contains(".gif") || path.Contains(".clu") || path.Contains(".mclu"))
                {
                    // Resources whose names contain the shared folder name are unpacked into the
                    // template tree; other matching resources go into a manufacturer/product
                    // hierarchy under Configurations.
                    if (path.Contains(SharedDirectoryName))
                    {
                        UnZclu(path, TemplateFolder);
                    }
                    else
                    {
                        SaveInXmlFolder(path, xmlDir);
                    }
                }
                // UnZclu and SaveInXmlFolder leave CurrentFolder deep in the tree, so it is reset
                // after each resource.
                NavigateToRootFolder();
            }
        }

        public void CopyNewBinaryFile()
        {
            foreach (string path in Assembly.GetManifestResourceNames())
            {
                if (path.Contains(".bin"))
                {
                    // The file name is the second-to-last dot segment: a resource "A.B.name.bin"
                    // is written as root/name.bin, replacing any existing file.
                    var splitedPath = path.Split('.');

                    using (FileStream fs = File.Create(Path.Combine(RootFolder.FullName, splitedPath[splitedPath.Length - 2] + ".bin")))
                    {
                        var resource = Assembly.GetManifestResourceStream(path);
                        resource.CopyTo(fs);
                    }
                }
                NavigateToRootFolder();
            }
        }

        public string SaveDownloadedZip(string filename, byte[] bytes)
        {
            var fullPath = Path.Combine(RootFolder.FullName, filename);
            // Writes under root and overwrites any file with the same name.
            File.WriteAllBytes(fullPath, bytes);
            return fullPath;
        }

        public FileInfo SearchXMLFile(string applicationKey, string reference, string type)
        {
            var file = SearchAllXMLFile(applicationKey, reference, type).FirstOrDefault();
            if (file == null)
            {
                // No match under Configurations is reported as
                // ProductIdentificationFailedException rather than null.
                throw new ProductIdentificationFailedException("Unknown reference " + reference +".");
            }
            return file;
        }

        public string ReadStringFileFromAssemblyFile(string filePath)
        {
            // Decodes as UTF-16 (Encoding.Unicode), with StreamReader's byte-order-mark detection
            // still on.
            using (System.IO.StreamReader reader = new System.IO.StreamReader(GetStreamFromAssemblyWithPath(filePath), Encoding.Unicode))
            {
                return reader.ReadToEnd();
            }
        }

        public List<FileInfo> SearchAllXMLFile(string applicationKey, string reference, string type)
        {
            // Searches recursively for names like key_ref_type*.xml; if root has no Configurations
            // folder, Find returns null and GetFiles throws NullReferenceException.
            return RootFolder.GetDirectories().ToList().Find(d => d.Name.Equals(XMLDirectoyName))
                .GetFiles(applicationKey + "_" + reference + "_" + type + "*.xml", SearchOption.AllDirectories).ToList();
        }

        public FileInfo SearchFile(params string[] args)
        {
            return SearchFileInSubfolder(null, args);
        }

        public FileInfo SearchFileInSubfolder(string subFolderName, params string[] args)
        {
            // With a subfolder name, the first folder of that name anywhere under root is used; if
            // none exists the result is null.
            var folder = string.IsNullOrEmpty(subFolderName) ? RootFolder : RootFolder.GetDirectories(subFolderName, SearchOption.AllDirectories).FirstOrDefault();

            if (folder != null)
            {
                // Arguments are joined with wildcards: ("abc", ".bin") gives the pattern
                // "abc*.bin", searched recursively.
                var files = folder.GetFiles(string.Join("*", args), SearchOption.AllDirectories);

                if (files.Length > 0)
                {
                    return files[0];
                }
            }
            return null;
        }

        public FileInfo SearchLastBin()
        {
            var files = RootFolder.GetFiles("*.bin", SearchOption.AllDirectories);

            if (files.Length > 0)
            {
                // Picks the greatest file name, not the newest file: v9.bin is chosen over
                // v10.bin.
                return files.OrderByDescending(d => d.Name).ToArray()[0];
            }
            else
            {
                return null;
            }
        }

        public string SearchLastBinName()
        {
            // Returns an empty string when no .bin file exists.
            return SearchLastBin()?.Name ?? string.Empty;
        }

        public byte[] ReadAllBytes(FileInfo bin)
        {
            return File.ReadAllBytes(bin.FullName);
        }

        public FileInfo GetTraductionFile()
        {
            if (_translationFile == null)
            {
                try
                {
                    // First throws when nothing matches; the catch leaves the cache null, so a
                    // failed lookup is retried on the next call and only a found file is cached.
                    _translationFile =
                        RootFolder.GetFiles("Configurations/Translation/Translation.xml").First();
                }
                catch
                {
                    _translationFile = null;
                }
            }

            return _translationFile;
        }

        public (bool created, string fileName, string filePath) CreateBclu(List<BAESAdressingItemModel> adressingItemModels, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return (false, string.Empty, string.Empty);
            }

            // The extension is appended and a counter inserted if needed: "list" becomes
            // list.bclu, then list1.bclu.
            fileName = ComputeFileNameCount(fileName, ".bclu");
            var filePath = Path.Combine(CurrentFolder.FullName, fileName);

            // Written in ISO-8859-1 with a semicolon delimiter, columns mapped by
            // BAESAddressingItemMap, into CurrentFolder.
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.GetEncoding("iso-8859-1")))
            {
                using (CsvHelper.CsvWriter csv = new CsvWriter(writer))
                {
                    csv.Configuration.Delimiter = ";";
                    csv.Configuration.RegisterClassMap<BAESAddressingItemMap>();
                    csv.WriteRecords(adressingItemModels);
                }
            }

            return (true, fileName, filePath);
        }

        public bool OverwriteBclu(List<BAESAdressingItemModel> adressingItemModels, string fileFullPath)
        {
            // Replaces the file's whole content with the given records, using the same encoding
            // and mapping as CreateBclu; failures propagate as exceptions, so true is the only
            // return value.
            using (StreamWriter writer = new StreamWriter(fileFullPath, false, Encoding.GetEncoding("iso-8859-1")))
            {
                using (CsvHelper.CsvWriter csv = new CsvWriter(writer))
                {
                    csv.Configuration.Delimiter = ";";
                    csv.Configuration.RegisterClassMap<BAESAddressingItemMap>();
                    csv.WriteRecords(adressingItemModels);
                }
            }
            return true;
        }

        public async Task DeleteConfigurationContent()
        {
            // Only Configurations and Shared are cleared; Favorites and other root content stay.
            await DeleteConfigurationFolder(XMLDirectoyName);
            await DeleteConfigurationFolder(SharedDirectoryName);

            // Both deletions are awaited before the folders are recreated empty in root.
            NavigateToRootFolder();

            CreateFolderInCurrentFolder(XMLDirectoyName);
            CreateFolderInCurrentFolder(SharedDirectoryName);
        }

        async Task DeleteConfigurationFolder(string folderName)
        {
            var folder = RootFolder.GetDirectories().ToList().Find(d => d.Name.Equals(folderName));
            // A folder that is not a direct child of root is skipped.
            if (folder != null)
            {
                await FileExplorerHelper.DeleteAsync(folder.FullName);
            }
        }

        /// <summary>
        /// A resource named A.B.Maker_Prod_x.xml produces Configurations/Maker/Prod and leaves
        /// CurrentFolder there for SaveInXmlFolder; a name without an underscore makes
        /// folderNames[1] throw IndexOutOfRangeException.
        /// </summary>
        void CreateHierarchiesFolder(string path, DirectoryInfo xmlDir)
        {
            NavigateToRootFolder();
            NavigateToFolder(xmlDir);

            string[] folderNames = GetNameFromAssemblyPath(path).Split('_');
            string name = folderNames[0];
            var manufacturerFolder = CreateFolderInCurrentFolder(name);
            NavigateToFolder(manufacturerFolder);

            var productFolder = CreateFolderInCurrentFolder(folderNames[1]);
            NavigateToFolder(productFolder);
        }

        /// <summary>
        /// Keeps the last two dot segments as file name and extension: "A.B.file.xml" gives
        /// "file.xml".
        /// </summary>
        string GetNameFromAssemblyPath(string path)
        {
            var at = path.Split('.');
            return at[at.Length - 2] + "." + at[at.Length - 1];

        }

        string GetNotExistName(DirectoryInfo directory, string copy)
        {
            var dirList = GetCurrentFolders();
            var folderName = directory.Name + " - " + copy;

            var newFolderName = folderName;
            // Numbering starts at 2: "Site - copy", then "Site - copy (2)", then "(3)".
            var count = 2;
            while (dirList.Any(f => f.Name.Equals(newFolderName)))
            {
                newFolderName = string.Format("{0} ({1})", folderName, count);
                count++;
            }
            return Path.Combine(directory.Parent?.FullName ?? string.Empty, newFolderName) ?? "";
        }

        void SaveInXmlFolder(string path, DirectoryInfo xmlDir)
        {
            // Relies on CreateHierarchiesFolder leaving CurrentFolder at the product folder.
            CreateHierarchiesFolder(path, xmlDir);

            using (FileStream fs = File.Create(Path.Combine(CurrentFolder.FullName, GetNameFromAssemblyPath(path))))
            {
                Assembly.GetManifestResourceStream(path).CopyTo(fs);
            }
        }

        void UnZclu(string path, DirectoryInfo templateFolder)
        {
            NavigateToRootFolder();
            NavigateToFolder(templateFolder);

            // A leading underscore is dropped from each dot segment before the segments are used
            // as folder or file names.
            string[] pathArray = path.Split('.').Select(d => VerifyFolderName(d)).ToArray();

            // The first five segments are skipped and the last two form the file name; the rest
            // become nested folders: a.b.c.d.e.Sub.Dir.f.clu goes to Shared/Sub/Dir/f.clu. With
            // seven or fewer segments no folder is created.
            string[] directoryToCreate = pathArray.Skip(5).Take(pathArray.Length - 5 - 2).ToArray();

            foreach (string directoryCreated in directoryToCreate)
            {
                DirectoryInfo directory = CreateFolderInCurrentFolder(directoryCreated);
                NavigateToFolder(directory);
            }
            string filename = pathArray[pathArray.Length - 2] + "." + pathArray[pathArray.Length - 1];

            // The target path is rebuilt from the template folder, so it does not depend on
            // CurrentFolder.
            using (FileStream fs = File.Create(Path.Combine(Path.Combine(new string[] { templateFolder.FullName }), Path.Combine(directoryToCreate), filename)))
            {
                Assembly.GetManifestResourceStream(path).CopyTo(fs);
            }
        }

        string VerifyFolderName(string notVerifiedString)
        {
            // First throws on an empty segment, as produced by two consecutive dots.
            return notVerifiedString.First().Equals('_') ? notVerifiedString.Substring(1) : notVerifiedString;
        }

        string ComputeFileNameCount(string newFileName)
        {
            var i = 0;
            var name = newFileName;
            // Collisions are checked against CurrentFolder's non-hidden files.
            while (GetCurrentFiles().Exists(d => d.Name.Equals(name)))
            {
                i++;
                // The count goes before the extension: "a.clu" becomes "a1.clu".
                name = string.Format("{0}{1}{2}", Path.GetFileNameWithoutExtension(newFileName), i, Path.GetExtension(newFileName));
            }
            return name;
        }

        string ComputeFileNameCount(string fileName, string fileExtension)
        {
            var i = 0;
            var name = fileName + fileExtension;
            // Same scheme with a separate extension: ("list", ".bclu") gives list.bclu, then
            // list1.bclu.
            while (GetCurrentFiles().Exists(d => d.Name.Equals(name)))
            {
                i++;
                name = string.Format("{0}{1}{2}", fileName, i, fileExtension);
            }
            return name;
        }

        List<DirectoryInfo> GetSubFolders(DirectoryInfo dir)
        {
            if (dir == null)
            {
                return new List<DirectoryInfo>();
            }
            // Hidden folders, and everything under them, are excluded at every level.
            var list = dir.GetDirectories().Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).ToList();

            if (list.Count > 0)
            {
                List<DirectoryInfo> subList = new List<DirectoryInfo>();
                list.ForEach(d =>
                {
                    subList.AddRange(GetSubFolders(d));
                });
                // Direct children come first, followed by each child's descendants in child order.
                list.AddRange(subList);
            }
            return list;
        }

        private void CopyResourceFile(string fileName, string directoryPath, string resourcePath)
        {
            // Creates the target folder if needed; File.Create replaces an existing file.
            Directory.CreateDirectory(directoryPath);
            using (FileStream fs = File.Create(Path.Combine(directoryPath, fileName)))
            {
                Assembly.GetManifestResourceStream(resourcePath).CopyTo(fs);
            }
        }
    }
}
