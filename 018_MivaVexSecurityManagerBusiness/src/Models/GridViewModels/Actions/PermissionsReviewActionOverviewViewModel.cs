/*
 * Hides three inherited action-overview members from Json.NET serialization with JsonIgnore.
 * RelativeUrl is computed from SiteUrl, and ActionScope is the Scope description, or null when
 * Scope is null.
 */
using System;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Actions
{
    public class PermissionsReviewActionOverviewViewModel : ActionOverviewViewModel
    {
        [JsonIgnore]
        public override string SiteName { get; set; }

        [JsonIgnore]
        public override string RelativeUrl => UrlUtilities.GetRelativeUrl(SiteUrl);
        [JsonIgnore]
        public override string ActionScope => Scope?.GetDescription();
    }
}
