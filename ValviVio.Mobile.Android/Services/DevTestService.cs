using System.IO;
using ValviVio.Mobile.Services.Services;

namespace ValviVio.Mobile.Android.Services
{
    /// <summary>
    /// A folder of the library kept for development tests.
    /// </summary>
    public class DevTestService : IDevTestService
    {
        public string RootDirPath => Path.Combine(new RootFolderLocatorService().RootFolder, "DevTest");

        public void CreateDevFolder() => Directory.CreateDirectory(RootDirPath);
    }
}
