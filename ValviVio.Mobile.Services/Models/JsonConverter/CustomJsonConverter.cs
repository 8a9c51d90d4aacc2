using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValviVio.Mobile.Services.Models.JsonConverter
{
    /// <summary>
    /// Base for JSON converters that choose the concrete subtype of T from the object's content.
    /// </summary>
    public abstract class CustomJsonConverter<T> : Newtonsoft.Json.JsonConverter
    {

        protected abstract T Create(Type objectType, JObject jsonObject); 
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);

        }
        /// <summary>
        /// Create must return a non-null instance, since Populate fills it afterwards.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);
            var target = Create(objectType, jsonObject);
            // Populating an existing instance avoids calling Deserialize, which would select this
            // converter again.
            serializer.Populate(jsonObject.CreateReader(), target);//NOTE: This line is the solution to avoid recursively calling the deserializer
            return target;
        }

        /// <summary>
        /// Read-only converter; serialising a T through it throws.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
