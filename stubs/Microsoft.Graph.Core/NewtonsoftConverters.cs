// Stand-in for the Newtonsoft.Json converters of the older Microsoft Graph SDK (1.x), which
// Microsoft.Graph.Core 2.x no longer has and no registry here serves; the README names it. The
// product's own beta models name them in [JsonConverter(...)].
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Graph
{
    /// <summary>
    /// Reads an object as the type its "@odata.type" names when that type, in the assembly of the
    /// asked type, derives from it; else as the asked type.
    /// </summary>
    public class DerivedTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => true;

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject json = JObject.Load(reader);
            Type type = objectType;
            string odataType = json.Value<string>("@odata.type");
            if (odataType != null)
            {
                Type derived = GraphTypes.Resolve(odataType, objectType.Assembly);
                if (derived != null && objectType.IsAssignableFrom(derived))
                    type = derived;
            }

            object instance = Activator.CreateInstance(type, true);
            using (JsonReader objectReader = json.CreateReader())
                serializer.Populate(objectReader, instance);
            return instance;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>Writes enum values camel-cased ("notStarted") and reads them back.</summary>
    public class EnumConverter : StringEnumConverter
    {
        public EnumConverter()
        {
            NamingStrategy = new CamelCaseNamingStrategy();
        }

        public override bool CanConvert(Type objectType) => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
