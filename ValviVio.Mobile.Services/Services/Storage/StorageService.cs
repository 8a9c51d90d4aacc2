/*
 * Key-value storage over a dictionary, by default the Xamarin.Forms
 * Application.Current.Properties. Each add, update or successful removal triggers a save of the
 * application properties.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ValviVio.Mobile.Services.Services.Storage
{
    public class StorageService : IStorageService
    {
        private readonly IDictionary<string, object> _container;
        public StorageService()
        {
            // If no Application is running, _container is null and every later call throws
            // NullReferenceException.
            _container = Application.Current?.Properties;
        }

        /// <summary>
        /// An injected dictionary is still followed by saves of Application.Current's properties,
        /// which do nothing when no application exists.
        /// </summary>
        public StorageService(IDictionary<string, object> container)
        {
            _container = container;
        }

        public void AddOrUpdateProperty(string key, object value)
        {
            if (_container.ContainsKey(key))
            {
                _container[key] = value;
            }
            else
            {
                _container.Add(key, value);
            }
            SaveProperties();
        }

        /// <summary>
        /// The stored object is cast directly to T, so a value saved under another type throws
        /// InvalidCastException instead of returning false. A missing key yields default(T) and
        /// false.
        /// </summary>
        public bool TryRead<T>(string key, out T value)
        {
            if (_container.TryGetValue(key, out var obj))
            {
                value = (T)obj;
                return true;
            }
            value = default;
            return false;
        }
        public bool RemoveProperty(string key)
        {
            if (_container.ContainsKey(key) && _container.Remove(key))
            {
                SaveProperties();
                return true;
            }
            return false;
        }

        /// <summary>
        /// SavePropertiesAsync is not awaited, so callers continue before the save completes, and
        /// its errors are not observed here.
        /// </summary>
        private void SaveProperties()
        {
            Application.Current?.SavePropertiesAsync();
        }
    }
}
