/*
 * Base settings shared by every policy type, plus the JSON round trip used to store them.
 * ConvertOptionsToJson embeds the concrete type name. GetOptionsFromJson first walks the parsed
 * tree and rejects any type name outside an allow-list, and only then lets the serializer build
 * the named types. Both methods use one settings object, so the form that is written is the form
 * that is read.
 */
namespace MivaVex.SecurityManager.Base.Policies
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using MivaVex.SecurityManager.Base.Enums.Policies;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    [TypeScript]
    public class PolicyOptions
    {
        /// <summary>
        /// TypeNameHandling.All writes and honors "$type" on every object and collection, which
        /// lets a subclass survive being stored as PolicyOptions. NullValueHandling.Ignore omits
        /// null members, so an unset SpecificResolversIds is left out of the JSON and reads back as
        /// null.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.All,
            Formatting = Formatting.None
        };

        [Required]
        public string PolicyName { get; set; }

        [Required]
        public int DaysToResolvePolicy { get; set; }

        [Required]
        public bool ShouldSendReminderEmail { get; set; }

        [Required]
        public int DaysToSendReminder { get; set; }

        [Required]
        public PolicyAutomaticActionTypeEnum AutomaticActionIfNotResolved { get; set; }

        [Required]
        public ResolversTypeEnum ResolversTypes { get; set; }

        [TypeScriptIgnore]
        public List<int> SpecificResolversIds { get; set; }

        [TypeScriptIgnore]
        public List<int> FallbackResolversIds { get; set; }

        public PolicyOptions()
        {
            // Deserialization runs this constructor first, so JSON that lacks these fields keeps
            // the values 15 and 3.
            this.DaysToResolvePolicy = 15;
            this.DaysToSendReminder = 3;
        }

        public static TOptions GetOptionsFromJson<TOptions>(string jsonConfiguration) where TOptions : class
        {
            if (string.IsNullOrEmpty(jsonConfiguration))
            {
                return null;
            }

            // Must run before DeserializeObject, because the shared settings instantiate whatever
            // '$type' names. Malformed JSON throws here, before any object is built.
            EnsureOptionsTypes(JToken.Parse(jsonConfiguration));

            return JsonConvert.DeserializeObject<TOptions>(jsonConfiguration, _jsonSettings);
        }

        /// <summary>
        /// A "$type" value must be a string that resolves to PolicyOptions, a subclass of it, or a
        /// List&lt;&gt; whose elements are simple values, policy options or such lists; anything else
        /// throws. A bare scalar token has nothing to check.
        /// </summary>
        private static void EnsureOptionsTypes(JToken token)
        {
            // DescendantsAndSelf reaches any depth, so a '$type' inside a list element or a nested
            // options object is checked too.
            var tokens = token is JContainer container ? container.DescendantsAndSelf() : Enumerable.Empty<JToken>();
            foreach (var property in tokens.OfType<JProperty>().Where(p => p.Name == "$type"))
            {
                var typeName = property.Value.Type == JTokenType.String ? (string)property.Value : null;
                // The non-throwing overload gives null for names that cannot be resolved, so those
                // fail with the same exception as disallowed types.
                var type = typeName == null ? null : Type.GetType(typeName, false);
                if (type == null
                    || !IsAllowedOptionsType(type))
                {
                    throw new JsonSerializationException($"Type '{typeName}' is not allowed in policy options.");
                }
            }
        }

        private static bool IsAllowedOptionsType(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                // Example: List<int> passes because int is primitive. List<List<string>> recurses
                // once and passes. List<object> recurses and fails.
                return element.IsPrimitive || element.IsEnum || element == typeof(string)
                    || element == typeof(decimal) || IsAllowedOptionsType(element);
            }

            return typeof(PolicyOptions).IsAssignableFrom(type);
        }

        public static string ConvertOptionsToJson<TOptions>(TOptions configuration)
        {
            if (configuration == null)
            {
                return null;
            }

            // The output is a single line that carries the concrete type, for example
            // GroupOwnersPolicyOptions, and GetOptionsFromJson<PolicyOptions> can restore it.
            return JsonConvert.SerializeObject(configuration, _jsonSettings);
        }
    }
}
