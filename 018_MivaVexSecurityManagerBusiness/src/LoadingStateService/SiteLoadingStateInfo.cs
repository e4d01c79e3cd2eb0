/*
 * Extends the shared loading state with a site's name, URL, type, object id and sync state.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Business.LoadingStateService
{
    [TypeScript]
    public class SiteLoadingStateInfo : BaseLoadingStateInfo
    {
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public int SharePointObjectId { get; set; }

        [TypeScriptIsNullable]
        public DateTime? LastSuccessfulSyncExecutedOn { get; set; }
        public SiteStateEnum State { get; set; }
        /// <summary>
        /// Newtonsoft.Json leaves SiteGuid out of serialized output, though callers can still read
        /// it in code.
        /// </summary>
        [JsonIgnore]
        public Guid SiteGuid { get; set; }
    }
}
