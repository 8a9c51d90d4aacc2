/*
 * Contract for extracting and creating zip and tar archives; ExtractZip has two optional flags,
 * both false by default.
 */
namespace ValviVio.Mobile.Services.Services.Archive
{
    public interface IArchiveService
    {
        void ExtractZip(string zipFileName, string destFolder, bool removeVersionFolder = false, bool isClu = false);
        void ZipFolder(string toZipFolderName, string destFolder, string newZipName);

        void ExtractTar(string tarFileName, string destFolder);
        void TarFolder(string toTarFolderName, string destFolder, string newTarName);
    }
}
