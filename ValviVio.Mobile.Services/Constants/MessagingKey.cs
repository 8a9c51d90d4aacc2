/*
 * String keys shared across the app. Most are built with nameof, so each value equals its member
 * name, and renaming such a member also changes the key string that every user of it sends or
 * looks up.
 */
namespace ValviVio.Mobile.Services.Constants
{
    public static class MessagingKey
    {
        public const string BleStatusChanged = nameof(BleStatusChanged);
        public const string OnFailureMode = nameof(OnFailureMode);
        public const string OnDeviceReconnection = nameof(OnDeviceReconnection);
        public const string LandScape = nameof(LandScape);
        public const string Portrait = nameof(Portrait);
        public const string AppOnBackground = nameof(AppOnBackground);
        public const string GatewayBatteryLevelUpdate = nameof(GatewayBatteryLevelUpdate);
        public const string GatewayNameUpdated = nameof(GatewayNameUpdated);
        public const string IRLevel = nameof(IRLevel);
        public const string ProximityChanged = nameof(ProximityChanged);
        public const string CalibrationNextOffChanged = nameof(CalibrationNextOffChanged);
        public const string CalibrationNextOnChanged = nameof(CalibrationNextOnChanged);
        public const string AutomaticCalibrationGoStepBack = nameof(AutomaticCalibrationGoStepBack);
        public const string FileInStockeurDownloaded = nameof(FileInStockeurDownloaded);
        public const string DeleteZipFolder = nameof(DeleteZipFolder);
        /// <summary>
        /// Unlike most neighbours, this value differs from the member name, so renaming the member
        /// leaves the string unchanged.
        /// </summary>
        public const string SmartToolVersionStorageKey = "VersionStorageKey";
        public const string GatewayVersionKey = nameof(GatewayVersionKey);
        public const string TimerNitoo = nameof(TimerNitoo);
        public const string NeverShowAgain = nameof(NeverShowAgain);
        /// <summary>
        /// The value is spelled "SaveOk", with different casing from the member name "SaveOK".
        /// </summary>
        public const string SaveOK = "SaveOk";
        public const string CPMeasureLuxTaken = nameof(CPMeasureLuxTaken);
    }
}
