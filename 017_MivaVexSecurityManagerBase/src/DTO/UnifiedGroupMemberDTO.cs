using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class UnifiedGroupMemberDTO : BaseActionDTO
    {
        /// <summary>
        /// Each entry names one principal, one group and the role to apply, so one request can
        /// touch several groups.
        /// </summary>
        public List<UnifiedGroupUserRole> Principals { get; set; }

        /// <summary>
        /// Null means the caller did not say whether the request comes from the user access report.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? IsFromUserAccessReport { get; set; }
    }

    [TypeScript]
    public class UnifiedGroupUserRole
    {
        public int PrincipalDatabaseId { get; set; }

        public int GroupDatabaseId { get; set; }

        public UnifiedGroupMemberTypeEnum RoleType { get; set; }
    }
}
