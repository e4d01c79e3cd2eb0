using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels.SiteGeneralInfoViewModels {
    /// <summary>
    /// ViewModel class for general info for a site
    /// </summary>
    [TypeScript]
    public class SiteGeneralInfoViewModel : BaseSharePointObjectGeneralInfoViewModel {
        /// <summary>
        /// Gets or sets the template on this site
        /// </summary>
        [ColumnDefinition(Position = 4)]
        public string Template { get; set; }

        /// <summary>
        /// Gets the sharing policy which is set for this site
        /// </summary>
        [ColumnDefinition(Position = 5)]
        public string SharingPolicy => this.ExternalSharingCapability?.GetDescription() ?? "";

        /// <summary>
        /// Raw value behind SharingPolicy; when it is null the sharing policy column shows an empty
        /// string.
        /// </summary>
        [TypeScriptIsNullable]
        public ExternalSharingCapabilityEnum? ExternalSharingCapability { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current user is the owner of this site
        /// </summary>
        public bool IsCurrentUserOwner { get; set; }

        /// <summary>
        /// The four activity wrappers stay out of JSON and TypeScript output and only feed
        /// ActivityType.
        /// </summary>
        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime SharePointLastActivity { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime ExchangeLastActivity { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime YammerLastActivity { get; set; }

        [JsonIgnore]
        [TypeScriptIgnore]
        public ActivityDateTime TeamsLastActivity { get; set; }

        /// <summary>
        /// Kept out of serialization; it is only passed to ActivityType.
        /// </summary>
        [JsonIgnore]
        [TypeScriptIgnore]
        public DateTime? KeepUntilDate { get; set; }

        /// <summary>
        /// All four activity wrappers must be set before this is read, since each IsActive is read
        /// without a null check and a missing wrapper throws. Each IsActive read also queries the
        /// inactivity threshold.
        /// </summary>
        public ActivityTypeEnum ActivityType => ActivityUtils.GetActivityTypeEnumValue(BoolUtils.Any(this.SharePointLastActivity.IsActive,
            this.ExchangeLastActivity.IsActive, this.YammerLastActivity.IsActive, this.TeamsLastActivity.IsActive), KeepUntilDate);

        public DateTime? ArchivedOn { get; set; }

        public UserBasicViewModel ArchivedBy { get; set; }

        public DateTime? DeletedOn { get; set; }

        public UserBasicViewModel DeletedBy { get; set; }

        [TypeScriptIsNullable]
        public IEnumerable<string> PermissionsReviewActions { get; set; }
    }
}
