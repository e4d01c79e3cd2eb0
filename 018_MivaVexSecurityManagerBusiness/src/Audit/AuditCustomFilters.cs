/*
 * Narrows sequences of audit records by whether the acting user or the target looks external.
 * User-type filtering checks UserId for either of two affixes, ignoring case. External-sharing
 * filtering keeps records whose details or fields point to an external or guest target, or whose
 * operation is one of three anonymous-link operations. Both filters return deferred LINQ queries,
 * so the checks run only when the result is enumerated. A filter value the code does not handle
 * returns the input sequence unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Enums.Filters;
using FilterOptions = MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Audit
{
    public static class AuditCustomFilters
    {
        /// <summary>
        /// Matched anywhere in UserId or Details, not only as a prefix or suffix, using ordinal
        /// case-insensitive comparison.
        /// </summary>
        static string STR_ExternalUserAffix = "#EXT#";
        static string STR_GuestUserAffix = "urn:spo:guest#";


        public static IEnumerable<TAuditData> FilterByUserType<TAuditData>(IEnumerable<TAuditData> auditData, FilterOptions.UserSelectionWithSpecificFilterEnum? userSelectionFilter) where TAuditData : AuditData, new()
        {
            if (userSelectionFilter.HasValue)
            {
                switch (userSelectionFilter)
                {
                    case FilterOptions.UserSelectionWithSpecificFilterEnum.All:
                        {
                            return auditData;
                        }
                    case FilterOptions.UserSelectionWithSpecificFilterEnum.Internal:
                        {
                            return auditData.Where(x => !x.UserId.Contains(STR_ExternalUserAffix, StringComparison.OrdinalIgnoreCase) && !x.UserId.Contains(STR_GuestUserAffix, StringComparison.OrdinalIgnoreCase));
                        }
                    case FilterOptions.UserSelectionWithSpecificFilterEnum.External:
                        {
                            return auditData.Where(x => x.UserId.Contains(STR_ExternalUserAffix, StringComparison.OrdinalIgnoreCase) || x.UserId.Contains(STR_GuestUserAffix, StringComparison.OrdinalIgnoreCase));
                        }
                }
            }
            return auditData;
        }

        /// <summary>
        /// Only the ExternalSharing action filter narrows the data. Any other action value passes
        /// the sequence through untouched.
        /// </summary>
        public static IEnumerable<AuditData> FilterExternalSharingActions(IEnumerable<AuditData> auditData,Filters.Enums.AuditActionsFilterEnum actionFilter)
        {
            if(actionFilter != Filters.Enums.AuditActionsFilterEnum.ExternalSharing)
            {
                return auditData;
            }

            return auditData.Where(x => IsTargetExternal(x) || IsAnonymousLinkTypeAction(x));
        }


        /// <summary>
        /// The Guest check compares exactly, so it is case-sensitive, unlike the affix checks on
        /// Details. It reads the field only after ContainsKey confirms the key exists.
        /// </summary>
        public static bool IsTargetExternal(AuditData data)
        {
            return data.Details.Contains(STR_ExternalUserAffix, StringComparison.OrdinalIgnoreCase)
                   || data.Details.Contains(STR_GuestUserAffix,StringComparison.OrdinalIgnoreCase)
                   || (data.Fields.ContainsKey("TargetUserOrGroupType") && data.Fields["TargetUserOrGroupType"].ToString() == "Guest");

        }

        /// <summary>
        /// Uses string ==, so the operation name must match one of the three definitions exactly,
        /// including case.
        /// </summary>
        public static bool IsAnonymousLinkTypeAction(AuditData data)
        {
            return data.RealOperationName == AlertAuditDefinitions.AnonymousLinkCreated
                || data.RealOperationName == AlertAuditDefinitions.AnonymousLinkUpdated
                || data.RealOperationName == AlertAuditDefinitions.AnonymousLinkUsed;
        }

    }
}
