/*
 * Downloads raw data over HTTP and asks a DistCloud portal for the URL of a software update.
 */
using System.Net;
using System.Threading.Tasks;
using DistCloud;
using System.Text;

namespace ValviVio.Mobile.Services.Services.WebClient
{
    public class WebClientService : IWebClientService
    {
        public async Task<byte[]> DownloadFromUrlAsync(string url)
        {
            using (var webClient = new System.Net.WebClient())
            {
                return await webClient.DownloadDataTaskAsync(new System.Uri(url));
            }
        }

        /// <summary>
        /// Registers the installation with the portal, then requests an update using the
        /// installation name the portal returned. The returned url may be empty, which
        /// SmartToolService treats as "no update".
        /// </summary>
        public string GetUrlFromSmartToolConfiguration(DistPortal distPortal, InstallationDescription installation)
        {
            // Registering the code pages provider lets Encoding.GetEncoding resolve windows-1252
            // on .NET Core, which otherwise throws for that name.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var encoding = Encoding.GetEncoding("windows-1252");
            var ans = distPortal.RegisterInstallation(installation);

            var result = distPortal.AskSoftwareUpdate(ans.installationName, true, true);
            return result.url;
        }
    }
}
