/*
 * Maps an application's web platform settings to and from JSON with Newtonsoft; properties left
 * null are not written.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// The web platform settings of an application.
    /// </summary>
    public class Web
    {
        [JsonProperty("homePageUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string HomePageUrl { get; set; }

        /// <summary>
        /// A null value leaves the implicitGrantSettings object out of the written JSON.
        /// </summary>
        [JsonProperty("implicitGrantSettings", NullValueHandling = NullValueHandling.Ignore)]
        public ImplicitGrantSettings ImplicitGrantSettings { get; set; }
    }
}
