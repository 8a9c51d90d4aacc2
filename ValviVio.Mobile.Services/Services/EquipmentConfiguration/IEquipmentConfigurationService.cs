/*
 * Declares state and operations for configuring a current product alongside a compared one, each
 * with an application key, reference, software version and settings. SetUpProduct and SetupProduct
 * fill the current side from values or from a file, and SetupComparedProduct fills the compared
 * side from a file. TryReadValue and TryReadAndAffectValue work from an IReadableByteContent,
 * while AffectValues takes a string-to-string dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.CustomExceptions;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using ValviVio.Mobile.Services.Services.Ble.Tools;
using Xamarin.Forms;

namespace ValviVio.Mobile.Services.Services.EquipmentConfiguration
{
    public interface IEquipmentConfigurationService
    {
        /// <summary>
        /// CurrentApplicationKey is settable, while ComparedApplicationKey is read-only.
        /// </summary>
        ApplicationKey CurrentApplicationKey { get; set; }

        ApplicationKey ComparedApplicationKey { get; }

        string CurrentProductReference { get; }

        string CurrentProductMacAdress { get; }

        /// <summary>
        /// A nullable byte, so null is a valid value here.
        /// </summary>
        byte? CurrentNitooVariantCode { get; }

        string CurrentProductId { get; }

        /// <summary>
        /// Settable, unlike the other current-product strings, which are read-only.
        /// </summary>
        string CurrentNFCProductUiid { get; set; }

        string CurrentProductSoftwareVersion { get; }

        string ComparedProductSoftwareVersion { get; }

        string ComparedProductReference { get; }

        ProductSettingsContext ProductSettings { get; set; }

        ProductSettingsContext ComparedProductSettings { get; set; }

        List<LanguageItem> LanguageSettings { get; set; }

        bool IsFromFactoryMode { get; set; }

        bool IsMacro { get; set; }

        ProductSettingsContext SaveAsContext { get; set; }

        string DocRef { get; }

        /// <summary>
        /// Only applicationKey, macAdress and reference are required; the rest default to null.
        /// SetupProduct below is a separate member despite the near-identical name.
        /// </summary>
        void SetUpProduct(ApplicationKey applicationKey, string macAdress, string reference, ProductSettingsContext product = null, string softwareVersion = null, string productId = null, byte? nitooVariantCode = null);

        void SetupProduct(FileInfo file);

        void SetupComparedProduct(FileInfo file);

        string GetIdentificationValue(Parameter parameter);

        string GetTradForKey(string key, string language);

        void CloneConfiguration();

        Task<ProductSettingsContext> GetEquipmentConfigurationAsync();

        /// <summary>
        /// Follows the Try pattern, returning a bool and delivering the text through strValue,
        /// whereas TryReadAndAffectValue returns nothing.
        /// </summary>
        bool TryReadValue(ProductParameter param, IReadableByteContent readable, out string strValue);

        void TryReadAndAffectValue(ProductParameter param, IReadableByteContent readable);

        void AffectValues(Dictionary<string, string> values);

        void RemoveParameter(string parameterName);

        /// <summary>
        /// isBulkMode defaults to false, and any implementation must assign the parameters out
        /// argument before returning, as C# requires.
        /// </summary>
        int GetCountChange(out List<Parameter> parameters, bool isBulkMode = false);

        Task<string> GetProductDesignation();
        
        bool IsNfcProductCompliant(NfcProductIdentification productIdentification);

        string GetSerializedConfiguration();

        void SetUpNFCIdentification(NfcProductIdentification identification);
    }
}
