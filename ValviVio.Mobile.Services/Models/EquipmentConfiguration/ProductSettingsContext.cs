/*
 * Holds two Product configurations and provides Clone, a generic deep copy made by serializing to
 * JSON and reading it back.
 */
using System.Net.NetworkInformation;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using Newtonsoft.Json;
using ValviVio.Mobile.Services.Models.JsonConverter;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration
{
    public class ProductSettingsContext
    {
        public ProductSettingsContext()
        {
        }

        public Product ConfigurationProduct { get; set; }

        public Product ApplicativeConfigurationProduct { get; set; }


        /// <summary>
        /// TypeNameHandling.Objects writes a $type entry for each object, so the copy keeps runtime
        /// subclasses such as NfcProduct behind an abstract Product member. The assembly part of
        /// that name is written in short form.
        /// </summary>
        public static T Clone<T>(T source)
        {
            // Null input returns default(T) without reaching the serializer.
            if (ReferenceEquals(source, null))
            {
                return default(T);
            }

            // ProductJsonConverter is given only to the reading settings, so writing uses
            // Json.NET's default handling.
            var specialSerializer = new ProductJsonConverter();
            JsonSerializerSettings deserializationSettings = new JsonSerializerSettings
            {
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                TypeNameHandling = TypeNameHandling.Objects
            };

            JsonSerializerSettings deserialize = new JsonSerializerSettings
            {
                Converters = { specialSerializer },
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                TypeNameHandling = TypeNameHandling.Objects
            };

            // Shared references are not preserved: an object reached through two members comes
            // back as two separate copies.
            var serialized = JsonConvert.SerializeObject(source,deserializationSettings);
            T deserialized = JsonConvert.DeserializeObject<T>(serialized, deserialize);
            return deserialized;
        }
    }



}
