/*
 * Gives the file explorer the app's personal data folder as its root folder.
 */
using ValviVio.Mobile.Services.Services.FileExplorer;

namespace ValviVio.Mobile.Android.Services
{
    public class RootFolderLocatorService : IRootFolderLocatorService
    {
        public string RootFolder => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
    }
}
