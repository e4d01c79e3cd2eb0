/*
 * Extension methods turn Azure application, permission grant and role assignment objects into
 * JSON, and AzureApplicationResponse reads a list response back. Every call in both directions
 * passes the same AzureAppConverter.Settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    public static class Serialize
    {
        public static string ToJson(this AzureApplication self) => JsonConvert.SerializeObject(self, AzureAppConverter.Settings);
        public static string ToJson(this OAuth2PermissionGrant self) => JsonConvert.SerializeObject(self, AzureAppConverter.Settings);
        public static string ToJson(this AppRoleAssignment self) => JsonConvert.SerializeObject(self, AzureAppConverter.Settings);
    }

    public class AzureApplicationResponse
    {
        [JsonProperty("@odata.context", NullValueHandling = NullValueHandling.Ignore)]
        public Uri OdataContext { get; set; }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public AzureApplication[] Value { get; set; }

        public static AzureApplicationResponse FromJson(string json) => JsonConvert.DeserializeObject<AzureApplicationResponse>(json, AzureAppConverter.Settings);
    }
}
