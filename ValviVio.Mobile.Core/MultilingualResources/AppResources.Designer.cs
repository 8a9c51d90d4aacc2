// Stands in for the designer class Visual Studio generates from AppResources.resx (not in the
// first commit): the resource manager, the culture and one property per key the code reads.
namespace ValviVio.Mobile.Core.MultilingualResources {
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ValviVio.Mobile.Core.MultilingualResources.AppResources", typeof(AppResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string AlmostEmpty {
            get {
                return ResourceManager.GetString("AlmostEmpty", resourceCulture);
            }
        }
        public static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        public static string AutomaticCalibrationMoveAwayStep {
            get {
                return ResourceManager.GetString("AutomaticCalibrationMoveAwayStep", resourceCulture);
            }
        }
        public static string AutomaticCalibrationPositioningStep {
            get {
                return ResourceManager.GetString("AutomaticCalibrationPositioningStep", resourceCulture);
            }
        }
        public static string AutomaticCalibrationTitle {
            get {
                return ResourceManager.GetString("AutomaticCalibrationTitle", resourceCulture);
            }
        }
        public static string BlockAddressing {
            get {
                return ResourceManager.GetString("BlockAddressing", resourceCulture);
            }
        }
        public static string CPCalibrationFailed {
            get {
                return ResourceManager.GetString("CPCalibrationFailed", resourceCulture);
            }
        }
        public static string CalibrationOperationFailedMessage {
            get {
                return ResourceManager.GetString("CalibrationOperationFailedMessage", resourceCulture);
            }
        }
        public static string CalibrationScanFailedMessage {
            get {
                return ResourceManager.GetString("CalibrationScanFailedMessage", resourceCulture);
            }
        }
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        public static string Changes {
            get {
                return ResourceManager.GetString("Changes", resourceCulture);
            }
        }
        public static string Charged {
            get {
                return ResourceManager.GetString("Charged", resourceCulture);
            }
        }
        public static string ConnectedSmile {
            get {
                return ResourceManager.GetString("ConnectedSmile", resourceCulture);
            }
        }
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        public static string Correct {
            get {
                return ResourceManager.GetString("Correct", resourceCulture);
            }
        }
        public static string DeviceFound {
            get {
                return ResourceManager.GetString("DeviceFound", resourceCulture);
            }
        }
        public static string DocUrl {
            get {
                return ResourceManager.GetString("DocUrl", resourceCulture);
            }
        }
        public static string DuplicateIconFilePath {
            get {
                return ResourceManager.GetString("DuplicateIconFilePath", resourceCulture);
            }
        }
        public static string DuplicateIconFolderPath {
            get {
                return ResourceManager.GetString("DuplicateIconFolderPath", resourceCulture);
            }
        }
        public static string Empty {
            get {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }
        public static string ErrorFactor {
            get {
                return ResourceManager.GetString("ErrorFactor", resourceCulture);
            }
        }
        public static string ErrorIntBetween {
            get {
                return ResourceManager.GetString("ErrorIntBetween", resourceCulture);
            }
        }
        public static string ExtensionArchiveProprietaire {
            get {
                return ResourceManager.GetString("ExtensionArchiveProprietaire", resourceCulture);
            }
        }
        public static string GifExtension {
            get {
                return ResourceManager.GetString("GifExtension", resourceCulture);
            }
        }
        public static string IncorrectExpertCode {
            get {
                return ResourceManager.GetString("IncorrectExpertCode", resourceCulture);
            }
        }
        public static string IncorrectExpertCodeMessage {
            get {
                return ResourceManager.GetString("IncorrectExpertCodeMessage", resourceCulture);
            }
        }
        public static string InfraredHigh {
            get {
                return ResourceManager.GetString("InfraredHigh", resourceCulture);
            }
        }
        public static string InfraredLow {
            get {
                return ResourceManager.GetString("InfraredLow", resourceCulture);
            }
        }
        public static string InfraredMedium {
            get {
                return ResourceManager.GetString("InfraredMedium", resourceCulture);
            }
        }
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        public static string LoadArchiveFailedMessage {
            get {
                return ResourceManager.GetString("LoadArchiveFailedMessage", resourceCulture);
            }
        }
        public static string LoadArchiveFailedTitle {
            get {
                return ResourceManager.GetString("LoadArchiveFailedTitle", resourceCulture);
            }
        }
        public static string LoadFileErrorMessage {
            get {
                return ResourceManager.GetString("LoadFileErrorMessage", resourceCulture);
            }
        }
        public static string LogInformation {
            get {
                return ResourceManager.GetString("LogInformation", resourceCulture);
            }
        }
        public static string Measurement {
            get {
                return ResourceManager.GetString("Measurement", resourceCulture);
            }
        }
        public static string MenuDALI {
            get {
                return ResourceManager.GetString("MenuDALI", resourceCulture);
            }
        }
        public static string MenuLightsCab {
            get {
                return ResourceManager.GetString("MenuLightsCab", resourceCulture);
            }
        }
        public static string MyFoldersRoot {
            get {
                return ResourceManager.GetString("MyFoldersRoot", resourceCulture);
            }
        }
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        public static string NoDeviceFound {
            get {
                return ResourceManager.GetString("NoDeviceFound", resourceCulture);
            }
        }
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }
        public static string OriginalSettings {
            get {
                return ResourceManager.GetString("OriginalSettings", resourceCulture);
            }
        }
        public static string PngExtension {
            get {
                return ResourceManager.GetString("PngExtension", resourceCulture);
            }
        }
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        public static string SmartToolUpdateConfirmationMessage {
            get {
                return ResourceManager.GetString("SmartToolUpdateConfirmationMessage", resourceCulture);
            }
        }
        public static string SmartToolUpdateFailedMessage {
            get {
                return ResourceManager.GetString("SmartToolUpdateFailedMessage", resourceCulture);
            }
        }
        public static string SmartToolUpdateMessageTitle {
            get {
                return ResourceManager.GetString("SmartToolUpdateMessageTitle", resourceCulture);
            }
        }
        public static string TakeOnMeasurements {
            get {
                return ResourceManager.GetString("TakeOnMeasurements", resourceCulture);
            }
        }
        public static string TitleManualCalibration {
            get {
                return ResourceManager.GetString("TitleManualCalibration", resourceCulture);
            }
        }
        public static string UnexpectedFileType {
            get {
                return ResourceManager.GetString("UnexpectedFileType", resourceCulture);
            }
        }
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
