/*
 * Pairs string key constants with a key-value storage interface: StorageKey names the entries, and
 * IStorageService adds, updates, reads and removes values under those keys.
 */
namespace ValviVio.Mobile.Services.Services.Storage
{
    public static class StorageKey
    {
        public const string CurrentAppDBVersion = "CurrentAppDBVersion";
        public const string ExpertCode          = "ExpertCode";

        public const string GatewayName = "GatewayName";
        public const string GatewayVersionKey = "GatewayVersionKey";
        public const string LaserModeOn = "LaserModeOn";
        public const string MacStorageKey = "MacStorageKey";
        public const string NeverShowAgain = "NeverShowAgain";
        /// <summary>
        /// The constant name and its string value differ here, so search for the string value when
        /// looking for stored data.
        /// </summary>
        public const string SmartToolVersionStorageKey = "VersionStorageKey";
        public const string TimerNitoo = "TimerNitoo";
        public const string UUID = "UUID";
        public const string SmartToolConfiguration = "SmartToolConfiguration";
    }

    public interface IStorageService
    {
        /// <summary>
        /// Takes the value as object while TryRead is generic, so callers choose the stored and
        /// read types independently.
        /// </summary>
        void AddOrUpdateProperty(string key, object value);

        /// <summary>
        /// Try pattern: returns a bool and delivers the value, typed as T, through the out
        /// parameter.
        /// </summary>
        bool TryRead<T>(string key, out T value);
        bool RemoveProperty(string key);
    }
}
