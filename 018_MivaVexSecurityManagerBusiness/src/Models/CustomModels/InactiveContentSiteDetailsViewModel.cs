/*
 * Details of one site in the inactive content views: type, name, admins, privacy, description,
 * creation date, sharing policy, days since last activity and report tiles. It also holds the
 * related task's status, who completed it, when, with which action, and the actions still
 * available.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Model.BaseModels;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Models.CustomModels
{
    [TypeScript]
    public class InactiveContentSiteDetailsViewModel
    {
        public SiteTypeEnum SiteType { get; set; }

        public string SiteName { get; set; }

        public List<BaseUserViewModel> SiteAdmins { get; set; }

        [TypeScriptIsNullable]
        public string Privacy { get; set; }

        public string Description { get; set; }
        [TypeScriptIsNullable]
        public DateTime? CreatedOn { get; set; }

        /// <summary>
        /// Newtonsoft skips this raw enum when writing JSON. Clients receive its description
        /// through SharingPolicy instead, which becomes an empty string when GetDescription returns
        /// null.
        /// </summary>
        [JsonIgnore]
        public ExternalSharingCapabilityEnum? SharingPolicyEnum { get; set; }

        public string SharingPolicy => SharingPolicyEnum.GetDescription() ?? "";

        [TypeScriptIsNullable]
        public int? LastActivityDaysAgo { get; set; }

        public List<ReportTileViewModel> Tiles { get; set; }

        public TaskStatusEnum TaskStatus { get; set; }

        [TypeScriptIsNullable]
        public string TaskCompletedBy { get; set; }

        [TypeScriptIsNullable] 
        public DateTime? TaskCompletedOn { get; set; }

        [TypeScriptIsNullable]
        public InactiveContentActionsEnum? TaskCompletedWithAction { get; set; }

        /// <summary>
        /// Threshold in days, sent to clients alongside LastActivityDaysAgo.
        /// </summary>
        public int ContentIsInactiveAfterDays { get; set; }

        public InactiveContentActionsEnum AvailableActions { get; set; }
    }
}
