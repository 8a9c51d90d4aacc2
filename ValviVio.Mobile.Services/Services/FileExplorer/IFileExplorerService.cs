/*
 * Declares file and folder management for app storage, organised around a settable CurrentFolder
 * that create, list and save members act on. Beside it sit a root folder and fixed configuration,
 * template and favorite folders. An Assembly property sits with members that read embedded
 * resources by path. Search members return a FileInfo for a single match or a list for many, and
 * the Bclu members write addressing items to a file and report the outcome.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.FileExplorer;
using ValviVio.Mobile.Services.Models.FileExplorer;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.Ble.Tools;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
    /// <summary>
    /// File management relative to CurrentFolder; several operations act on whatever folder is
    /// current.
    /// </summary>
    public interface IFileExplorerService
    {
        Assembly Assembly { get; set; }

        /// <summary>
        /// Settable from outside, so members that list or create in the current folder depend on
        /// whichever code set it last.
        /// </summary>
        DirectoryInfo CurrentFolder { get; set; }

        DirectoryInfo ConfigurationFolder { get; }

        /// <summary>
        /// RootFolder has a setter, unlike the configuration, template and favorite folders, which
        /// are read-only through this interface.
        /// </summary>
        DirectoryInfo RootFolder { get; set; }

        DirectoryInfo TemplateFolder { get; }

        DirectoryInfo FavoriteFolder { get; }

        /// <summary>
        /// Acts on CurrentFolder, so the result depends on earlier navigation.
        /// </summary>
        void CreateFileInCurrentFolder(string newFileName, string content);

        DirectoryInfo CreateFolderInCurrentFolder(string newFolder);

        void DeleteFile(FileInfo file);

        void DeleteFolder(DirectoryInfo folder);

        /// <summary>
        /// A call with no arguments binds to this parameterless overload, not to the params form
        /// with an empty array.
        /// </summary>
        List<FileInfo> GetCurrentFiles();

        /// <summary>
        /// params allows any number of extensions, including none.
        /// </summary>
        List<FileInfo> GetCurrentFiles(params string[] extensions);

        List<FileInfo> GetCurrentCLUFiles();

        List<FileInfo> GetCurrentMCLUFiles();

        /// <summary>
        /// andbclu defaults to false.
        /// </summary>
        List<FileInfo> GetCurrentCLUAndMCLUFiles(bool andbclu = false);

        FileInfo GetTraductionFile();

        List<DirectoryInfo> GetCurrentFolders();

        Stream GetStreamFromAssemblyWithPath(string path);

        void Initialize();

        void MoveFileIntoFolder(FileInfo file, DirectoryInfo folder);

        void MoveFolderIntoDestinationFolder(DirectoryInfo folderToMove, DirectoryInfo destinationFolder);

        void NavigateToFolder(DirectoryInfo folder);

        void NavigateToRootFolder();

        void RenameFolder(DirectoryInfo directory, string newSiteName);

        void RenameFile(FileInfo file, string newFileName);

        void DuplicateFolder(DirectoryInfo directory, string copy);

        void DuplicateFile(FileInfo file, string copy);

        List<DirectoryInfo> GetAllFolders(string folderName);

        /// <summary>
        /// Takes a root folder name instead of acting on CurrentFolder, and reports the outcome as
        /// a bool.
        /// </summary>
        bool SaveFileToFolder(string rootFolderName, string newFileName, string content);

        bool SaveAs(string newFileName, string content);

        MenuConfigurationAction ComputeAction(Dictionary<string, object> data);

        FileInfo FindFileByName(string fileName);

        /// <summary>
        /// Returns a string rather than the FileInfo used elsewhere.
        /// </summary>
        string SaveDownloadedZip(string filename, byte[] bytes);

        /// <summary>
        /// Takes a single string v, whereas SearchFile takes any number of criteria.
        /// </summary>
        FileInfo SearchFileByName(string v);

        void CopyResourcesFileFromAssembly();

        FileInfo SearchXMLFile(string applicationKey, string reference, string type);

        List<FileInfo> SearchAllXMLFile(string applicationKey, string reference, string type);

        string ReadStringFileFromAssemblyFile(string filePath);

        /// <summary>
        /// Search criteria are passed as params strings.
        /// </summary>
        FileInfo SearchFile(params string[] args);

        void CopyNewBinaryFile();

        FileInfo SearchFileInSubfolder(string subFolderName, params string[] args);
        
        FileInfo SearchLastBin();

        /// <summary>
        /// Gives only the name as a string, where SearchLastBin returns the FileInfo itself.
        /// </summary>
        string SearchLastBinName();

        byte[] ReadAllBytes(FileInfo bin);

        (bool created, string fileName, string filePath) CreateBclu(List<BAESAdressingItemModel> adressingItemModels, string fileName);
        /// <returns>True si le fichier est bien modifié</returns>
        bool OverwriteBclu(List<BAESAdressingItemModel> adressingItemModels, string fileFullPath);
        
        /// <summary>
        /// This is the only asynchronous member here, so callers await it; every other member
        /// returns synchronously.
        /// </summary>
        Task DeleteConfigurationContent();
    }
}
