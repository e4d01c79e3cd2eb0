using System;
using System.Linq;
using Microsoft.Graph;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.SPO
{
    public static class SecurityManagerUtils
    {
        /// <summary>
        /// Whether role assignments are held to a constraint in this scan.
        /// </summary>
        public static bool IsThereAnyConstraintOnRoleAssignment { get; set; }

        public static ScanMode CurrentScanMode { get; set; }

        /// <summary>
        /// The kind of a directory group: Unified among its group types, else by its mail and
        /// security flags (security only, mail-enabled security, or distribution list).
        /// </summary>
        public static SecurityGroupTypeEnum GetGroupType(this Group group)
        {
            if (group.GroupTypes?.Any(t => string.Equals(t, "Unified", StringComparison.OrdinalIgnoreCase)) == true)
                return SecurityGroupTypeEnum.UnifiedGroup;

            var mailEnabled = group.MailEnabled == true;
            if (group.SecurityEnabled == true)
                return mailEnabled ? SecurityGroupTypeEnum.MailEnabledSecurity : SecurityGroupTypeEnum.SecurityGroup;

            return mailEnabled ? SecurityGroupTypeEnum.DistributionList : SecurityGroupTypeEnum.Unknown;
        }
    }
}
