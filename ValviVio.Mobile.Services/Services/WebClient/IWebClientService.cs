/*
 * Declares downloading a URL into a byte array and building a URL from a DistPortal and an
 * InstallationDescription.
 */
using System.Threading.Tasks;
using DistCloud;

namespace ValviVio.Mobile.Services.Services.WebClient
{
    public interface IWebClientService
    {
        Task<byte[]> DownloadFromUrlAsync(string url);

        string GetUrlFromSmartToolConfiguration(DistPortal distPortal, InstallationDescription installation);
    }
}
