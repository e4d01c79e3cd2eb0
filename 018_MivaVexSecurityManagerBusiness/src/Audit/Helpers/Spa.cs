using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// The single-page application platform settings of an application.
    /// </summary>
    public class Spa
    {
        [JsonProperty("redirectUris", NullValueHandling = NullValueHandling.Ignore)]
        public string[] RedirectUris { get; set; }
    }
}
