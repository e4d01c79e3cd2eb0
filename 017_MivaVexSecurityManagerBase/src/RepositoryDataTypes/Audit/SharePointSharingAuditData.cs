/*
 * SharePoint sharing audit record that exposes the sharing target's name as TargetUser and
 * classifies the target's type for target-user filtering.
 */
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class SharePointSharingAuditData : SharePointFileAuditData, ITargetUserFilterable
    {
        public string TargetUserOrGroupName { get; set; }
        public string TargetUserOrGroupType { get; set; }

        public string TargetUser => TargetUserOrGroupName;

        /// <summary>
        /// Returns Unknown when the type is empty or not one of the four listed names. "Guest" in
        /// any case gives Guest, while "Member", "Group" or "Partner" give Internal; for example,
        /// "partner" maps to Internal.
        /// </summary>
        public AuditEventUserTypeEnum TargetUserType
        {
            get
            {
                if (string.IsNullOrEmpty(TargetUserOrGroupType) || !_knownUserOrGroupTypes.Contains(TargetUserOrGroupType))
                {
                    return AuditEventUserTypeEnum.Unknown;
                }
                else
                {
                    return TargetUserOrGroupType.Equals("Guest", StringComparison.OrdinalIgnoreCase) ? AuditEventUserTypeEnum.Guest : AuditEventUserTypeEnum.Internal;
                }
            }
        }

        /// <summary>
        /// The set is case-insensitive, so lookups match whatever casing the record carries.
        /// </summary>
        private readonly HashSet<string> _knownUserOrGroupTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Member",
            "Guest",
            "Group",
            "Partner"
        };
    }
}
