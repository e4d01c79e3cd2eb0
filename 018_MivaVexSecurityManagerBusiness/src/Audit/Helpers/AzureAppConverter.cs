using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// The settings ToJson and FromJson share: metadata properties are read as data, dates stay
    /// as their text and are written in ISO 8601, as universal time.
    /// </summary>
    public static class AzureAppConverter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }
}
