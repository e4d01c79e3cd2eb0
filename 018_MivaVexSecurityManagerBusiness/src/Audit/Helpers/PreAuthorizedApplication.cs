using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Helpers
{
    /// <summary>
    /// A client application allowed to use the given scopes of an API without a consent prompt.
    /// </summary>
    public class PreAuthorizedApplication
    {
        [JsonProperty("appId", NullValueHandling = NullValueHandling.Ignore)]
        public string AppId { get; set; }

        [JsonProperty("delegatedPermissionIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<Guid> DelegatedPermissionIds { get; set; }
    }
}
