// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the
// System.Text.Json converters that Microsoft.Graph 4's models name in their attributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Microsoft.Graph
{
    /// <summary>
    /// Reads an object as the type its "@odata.type" names (#microsoft.graph.user gives
    /// Microsoft.Graph.User) when that type derives from T, else as T; fills its properties by
    /// their JSON names and puts the rest into its extension data. Writes the object's own
    /// properties, leaving out nulls, then its extension data.
    /// </summary>
    public class DerivedTypeConverter<T> : JsonConverter<T> where T : class
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using (JsonDocument document = JsonDocument.ParseValue(ref reader))
            {
                JsonElement root = document.RootElement;
                if (root.ValueKind == JsonValueKind.Null)
                    return null;

                Type type = typeToConvert;
                if (root.ValueKind == JsonValueKind.Object
                    && root.TryGetProperty("@odata.type", out JsonElement odataType)
                    && odataType.ValueKind == JsonValueKind.String)
                {
                    Type derived = GraphTypes.Resolve(odataType.GetString(), typeToConvert.Assembly);
                    if (derived != null && typeToConvert.IsAssignableFrom(derived))
                        type = derived;
                }

                object instance = Activator.CreateInstance(type, true);
                GraphTypes.Contract contract = GraphTypes.GetContract(type);
                foreach (JsonProperty property in root.EnumerateObject())
                {
                    if (contract.ByName.TryGetValue(property.Name, out PropertyInfo target) && target.CanWrite)
                    {
                        target.SetValue(instance, JsonSerializer.Deserialize(property.Value.GetRawText(), target.PropertyType, GraphTypes.OptionsFor(target, options)));
                    }
                    else if (contract.ExtensionData != null)
                    {
                        var additionalData = (IDictionary<string, object>)contract.ExtensionData.GetValue(instance);
                        if (additionalData == null)
                        {
                            additionalData = new Dictionary<string, object>();
                            contract.ExtensionData.SetValue(instance, additionalData);
                        }
                        additionalData[property.Name] = property.Value.Clone();
                    }
                }

                return (T)instance;
            }
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            GraphTypes.Contract contract = GraphTypes.GetContract(value.GetType());
            writer.WriteStartObject();
            foreach (KeyValuePair<string, PropertyInfo> property in contract.Written)
            {
                object propertyValue = property.Value.GetValue(value);
                if (propertyValue == null)
                    continue;
                writer.WritePropertyName(property.Key);
                JsonSerializer.Serialize(writer, propertyValue, property.Value.PropertyType, GraphTypes.OptionsFor(property.Value, options));
            }

            if (contract.ExtensionData?.GetValue(value) is IDictionary<string, object> additionalData)
            {
                foreach (KeyValuePair<string, object> entry in additionalData)
                {
                    writer.WritePropertyName(entry.Key);
                    JsonSerializer.Serialize(writer, entry.Value, entry.Value?.GetType() ?? typeof(object), options);
                }
            }

            writer.WriteEndObject();
        }
    }

    /// <summary>The properties of Graph model types by their JSON names, and the types by their OData names.</summary>
    internal static class GraphTypes
    {
        internal class Contract
        {
            public Dictionary<string, PropertyInfo> ByName = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            public List<KeyValuePair<string, PropertyInfo>> Written = new List<KeyValuePair<string, PropertyInfo>>();
            public PropertyInfo ExtensionData;
        }

        private static readonly ConcurrentDictionary<Type, Contract> Contracts = new ConcurrentDictionary<Type, Contract>();
        private static readonly ConcurrentDictionary<string, Type> ODataTypes = new ConcurrentDictionary<string, Type>();
        private static readonly ConditionalWeakTable<JsonSerializerOptions, ConcurrentDictionary<Type, JsonSerializerOptions>> ConverterOptions =
            new ConditionalWeakTable<JsonSerializerOptions, ConcurrentDictionary<Type, JsonSerializerOptions>>();

        internal static Contract GetContract(Type type)
        {
            return Contracts.GetOrAdd(type, t =>
            {
                var contract = new Contract();
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length > 0 || property.IsDefined(typeof(JsonIgnoreAttribute), true))
                        continue;
                    if (property.IsDefined(typeof(JsonExtensionDataAttribute), true))
                    {
                        contract.ExtensionData = property;
                        continue;
                    }

                    string name = property.GetCustomAttribute<JsonPropertyNameAttribute>(true)?.Name ?? property.Name;
                    if (contract.ByName.ContainsKey(name))
                        continue;
                    contract.ByName[name] = property;
                    if (property.CanRead)
                        contract.Written.Add(new KeyValuePair<string, PropertyInfo>(name, property));
                }

                return contract;
            });
        }

        /// <summary>The options with the property's own converter, when it names one.</summary>
        internal static JsonSerializerOptions OptionsFor(PropertyInfo property, JsonSerializerOptions options)
        {
            JsonConverterAttribute attribute = property.GetCustomAttribute<JsonConverterAttribute>(true);
            if (attribute?.ConverterType == null)
                return options;

            return ConverterOptions.GetOrCreateValue(options).GetOrAdd(attribute.ConverterType, converterType =>
            {
                var withConverter = new JsonSerializerOptions(options);
                withConverter.Converters.Insert(0, (JsonConverter)Activator.CreateInstance(converterType));
                return withConverter;
            });
        }

        /// <summary>
        /// "#microsoft.graph.termStore.set" names Microsoft.Graph.TermStore.Set; a namespace that
        /// clashes with a type name carries the suffix "Namespace" (Microsoft.Graph.SecurityNamespace).
        /// </summary>
        internal static Type Resolve(string odataType, Assembly assembly)
        {
            return ODataTypes.GetOrAdd(assembly.FullName + "|" + odataType, _ =>
            {
                string[] parts = odataType.TrimStart('#').Split('.').Select(Capitalize).ToArray();
                if (parts.Length < 2)
                    return null;
                string typeName = parts[parts.Length - 1];
                string plainNamespace = string.Join(".", parts.Take(parts.Length - 1));
                string suffixedNamespace = string.Join(".", parts.Take(parts.Length - 1).Select((part, index) => index < 2 ? part : part + "Namespace"));
                return assembly.GetType(plainNamespace + "." + typeName) ?? assembly.GetType(suffixedNamespace + "." + typeName);
            });
        }

        private static string Capitalize(string part) => part.Length == 0 ? part : char.ToUpperInvariant(part[0]) + part.Substring(1);
    }

    /// <summary>Reads and writes a collection page interface as its page class T.</summary>
    public class InterfaceConverter<T> : JsonConverter<T> where T : class
    {
        public override bool CanConvert(Type typeToConvert) => typeToConvert.IsAssignableFrom(typeof(T));

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => JsonSerializer.Deserialize<T>(ref reader, options);

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }

    /// <summary>Names the converter of an interface, which JsonConverterAttribute may not be placed on.</summary>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
    public class InterfaceConverterAttribute : JsonConverterAttribute
    {
        public InterfaceConverterAttribute(Type converterType) : base(converterType)
        {
        }
    }

    /// <summary>Reads an "@odata.nextLink" as its string.</summary>
    public class NextLinkConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
                return reader.GetString();
            using (JsonDocument document = JsonDocument.ParseValue(ref reader))
                return document.RootElement.ToString();
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) => writer.WriteStringValue(value);
    }
}
