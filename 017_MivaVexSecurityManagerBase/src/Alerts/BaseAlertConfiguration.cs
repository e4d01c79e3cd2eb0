/*
 * Gives each alert configuration type static JSON conversion through Newtonsoft.Json, using one
 * settings object that skips null values. A null or empty input in either direction yields null
 * instead of an exception.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Alerts
{
    [TypeScript]
    public abstract class BaseAlertConfiguration<TConfiguration> where TConfiguration : class
    {

        /// <summary>
        /// Because this field is static in a generic class, each TConfiguration gets its own copy.
        /// Null properties are left out when writing, and JSON nulls are skipped when reading, so
        /// property initializers keep their defaults.
        /// </summary>
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static TConfiguration GetConfigurationFromJson(string jsonConfiguration)
        {
            if (string.IsNullOrEmpty(jsonConfiguration))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<TConfiguration>(jsonConfiguration, _settings);
        }

        public static string ConvertConfigurationToJson(TConfiguration configuration)
        {
            if (configuration == null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(configuration, _settings);
        }
    }
}
