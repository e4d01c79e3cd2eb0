/*
 * Write-only Json.NET converter that writes a dictionary as a JSON object whose property names are
 * the integer values of its enum keys. Reading throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Base.JsonConverters
{
    public class DictionaryEnumKeyAsIntConverter<TKey, TValue> : JsonConverter where TKey : struct, IConvertible
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dictionary = (Dictionary<TKey, TValue>)value;
            writer.WriteStartObject();
            foreach (var pair in dictionary)
            {
                // For example, a key with underlying value 3 is written as property "3". A value
                // that does not fit in Int32 throws OverflowException.
                writer.WritePropertyName(Convert.ToInt32(pair.Key).ToString());
                serializer.Serialize(writer, pair.Value);
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact IDictionary type, yet WriteJson casts to Dictionary, so the
            // runtime object must be a Dictionary.
            return typeof(IDictionary<TKey, TValue>) == objectType;
        }
    }
}
