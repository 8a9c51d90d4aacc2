/*
 * Gives XAML a markup extension for translated text. ProvideValue looks up Text first in a
 * Translation.xml file under the documents folder, then in the embedded AppResources, and returns
 * the key itself when neither source has an entry. The parsed file and the ResourceManager are
 * static, so every use of the extension shares one loaded file. ResourceService also uses the same
 * ResourceManager.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using ValviVio.Mobile.Services.Helpers;
using ValviVio.Mobile.Services.Models.Translation;
using ValviVio.Mobile.Services.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = ValviVio.Mobile.Services.Models.Translation.Application;

namespace ValviVio.Mobile.Core.Services
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Assigned on the first ProvideValue call.
        /// </summary>
        private static FileInfo _file;

        private const string ResourceId = "ValviVio.Mobile.Core.MultilingualResources.AppResources";

        /// <summary>
        /// Created on first use and shared with ResourceService for its fallback lookups.
        /// </summary>
        public static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(
            () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        /// <summary>
        /// Static initializers run before _file is assigned, so this first load gets a null
        /// FileInfo, fails inside the try and leaves the field null. The actual load happens in
        /// ProvideValue.
        /// </summary>
        private static Application _applicationTranslation = DeserializeFromStream<Application>(_file);

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {

            if (_file == null)
            {
                _file = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Configurations", "Translation", "Translation.xml"));
            }

            if (Text == null)
            {
                return string.Empty;
            }

            // While the file has not loaded, every call tries again, so a file that appears after
            // start-up is picked up by a later call.
            if (_applicationTranslation == null)
            {
                _applicationTranslation = DeserializeFromStream<Application>(_file);
            }

            var translation = string.Empty;

            if (_applicationTranslation != null)
            {
                translation = TranslationHelper.GetTranslation(_applicationTranslation, Text);
            }
            

            if (string.IsNullOrEmpty(translation))
            {
                translation = ResMgr.Value.GetString(Text, System.Globalization.CultureInfo.CurrentCulture);
            }

            // Only a missing resource falls back to the key itself; an empty resource string is
            // returned unchanged.
            if (translation == null)
            {
                translation = Text;
            }
                

            return translation;
        }

        /// <summary>
        /// Reads the file as UTF-8, and any exception yields null, the same as a missing file.
        /// </summary>
        private static Application DeserializeFromStream<T>(FileInfo fileInfo)
        {
            try
            {
                using (var sr = new StreamReader(fileInfo.OpenRead(), System.Text.Encoding.GetEncoding("utf-8")))
                {
                    var x = new System.Xml.Serialization.XmlSerializer(typeof(T));

                    return (Application)x.Deserialize(sr);
                }
            }
            catch
            {

                return null;
            }
        }
    }
}
