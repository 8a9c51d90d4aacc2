/*
 * Looks up translated strings, first in an XML translation file that is loaded once when the
 * service is built, then in the embedded resources shared through TranslateExtension.ResMgr.
 * GetTranslationFromKey returns the first non-empty value it finds and otherwise returns the text
 * "Not Translate".
 */
using ValviVio.Mobile.Core.ViewModels;
using ValviVio.Mobile.Services.Helpers;
using ValviVio.Mobile.Services.Models.Translation;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.FileExplorer;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace ValviVio.Mobile.Core.Services
{
    public class ResourceService : IResourceService
    {
        private readonly IFileExplorerService _fileExplorerService;

        private readonly Application _application;

        public ResourceService(IFileExplorerService fileExplorerService)
        {
            _fileExplorerService = fileExplorerService;


            // If no file is found, or the file fails to load, _application stays null and every
            // lookup goes straight to the embedded resources.
            var file = fileExplorerService.GetTraductionFile();
            if (file != null)
            {
                _application = DeserializeFromStream<Application>(file);
            }
        }

        public string GetTranslationFromKey(string key)
        {
            var translation= string.Empty;

            if (_application != null)
            {
                translation = TranslationHelper.GetTranslation(_application, key);
            }
            

            // An empty file entry counts as missing, so for a key present only in the resources,
            // the resource value is returned.
            if (string.IsNullOrEmpty(translation))
            {
                translation = TranslateExtension.ResMgr.Value.GetString(key, System.Globalization.CultureInfo.CurrentCulture);
            }

            if (!string.IsNullOrEmpty(translation))
            {
                return translation;
            }

            return "Not Translate";
        }

        /// <summary>
        /// Reads the file as ISO-8859-1. Any failure, such as an unreadable file or malformed XML,
        /// is caught and yields null. T sets the serializer's root type; the result is cast to
        /// Application, so with any other T the cast fails inside the try and null is returned.
        /// </summary>
        private Application DeserializeFromStream<T>(FileInfo fileInfo)
        {
            try
            {
                using (StreamReader sr = new StreamReader(fileInfo.OpenRead(), Encoding.GetEncoding("iso-8859-1")))
                {
                    XmlSerializer x = new XmlSerializer(typeof(T));
                    
                    return (Application) x.Deserialize(sr);
                }
            }
            catch
            {

                return null;
            }
        }
    }
}
