// Stand-in for the maker's distribution-portal client (DistCloud, not served). Nothing here calls
// a remote host: the URLs that the settings give are local folders (file:// or a plain path; a
// leading ~/ stands for the user's home folder).
// The scheduler folder holds the published database versions as <version>.tar.gz.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DistCloud
{
    public class DistPortal
    {
        private readonly Dictionary<string, InstallationDescription> _installations = new Dictionary<string, InstallationDescription>();

        public DistPortal(bool verbose)
        {
        }

        public string SchedulerUrl { get; set; }

        public string DrupalUrl { get; set; }

        /// <summary>
        /// The dispatcher names where the portal's services are; here it must be a folder that exists.
        /// </summary>
        public void UpdateTechnicalUrls(string dispatcherUrl)
        {
            var folder = ToLocalPath(dispatcherUrl);
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException(dispatcherUrl);
            }
        }

        public RegistrationResult RegisterInstallation(InstallationDescription installation)
        {
            _installations[installation.installation_name] = installation;
            return new RegistrationResult { installationName = installation.installation_name };
        }

        /// <summary>
        /// The newest published version above the one the installation runs, or no url.
        /// </summary>
        public SoftwareUpdateResult AskSoftwareUpdate(string installationName, bool download, bool force)
        {
            var current = ParseVersion(_installations[installationName].products.First().Software.Version);
            var folder = new DirectoryInfo(ToLocalPath(SchedulerUrl));
            var newest = folder.Exists
                ? folder.GetFiles("*.tar.gz")
                    .Select(f => new { File = f, Version = ParseVersion(f.Name.Substring(0, f.Name.Length - ".tar.gz".Length)) })
                    .Where(f => f.Version != null && f.Version > current)
                    .OrderByDescending(f => f.Version)
                    .FirstOrDefault()
                : null;
            return new SoftwareUpdateResult { url = newest == null ? null : new Uri(newest.File.FullName).AbsoluteUri };
        }

        private static string ToLocalPath(string url)
        {
            if (url.StartsWith("~/")) return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), url.Substring(2));
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : url;
        }

        private static Version ParseVersion(string text)
        {
            return Version.TryParse(text, out var version) ? version : null;
        }
    }

    public class RegistrationResult
    {
        public string installationName { get; set; }
    }

    public class SoftwareUpdateResult
    {
        public string url { get; set; }
    }

    public class InstallationDescription
    {
        public string installation_name { get; set; }

        public List<ProductCalberix> products { get; set; }
    }

    public class ProductCalberix
    {
        public ProductCalberix(string mac, ProductModel model, ProductSoftware software)
        {
            Software = software;
        }

        public ProductSoftware Software { get; }
    }

    public class ProductModel
    {
        public ProductModel(string reference, string brand, string platform)
        {
        }
    }

    public class ProductSoftware
    {
        public ProductSoftware(string version)
        {
            Version = version;
        }

        public string Version { get; }
    }
}
