using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SPCommon.LoadOptions
{
    /// <summary>
    /// What a snapshot loads: the farm's settings and the sites named by URL.
    /// </summary>
    public class LoadOptions
    {
        public bool FarmSettings { get; set; }

        public List<string> SiteUrls { get; set; } = new List<string>();

        public LoadOptions Copy()
        {
            return new LoadOptions
            {
                FarmSettings = FarmSettings,
                SiteUrls = new List<string>(SiteUrls)
            };
        }

        /// <summary>
        /// Drops site URLs that are not absolute http or https addresses, and repeats.
        /// </summary>
        public void PerformOptionValidation()
        {
            SiteUrls = SiteUrls
                .Where(url => Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public bool ShouldLoad()
        {
            return FarmSettings || SiteUrls.Count > 0;
        }
    }
}
