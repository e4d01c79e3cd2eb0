/*
 * Result record for a copy-permissions entity; the constructor sets only the base id, display name
 * and index, so the result type, target principal, site fields and security-group flag keep their
 * default values until assigned.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class CopyPermissionsResultDTO: EntityDTO
    {
        public CopyPermissionsResultTypeEnum CopyPermissionsResultType { get; set; }
        public int CopiedToPrincipalId { get; set; }
        public string CopiedToPrincipalDisplayName { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public bool IsCopiedToUserSecurityGroup { get; set; }

        public CopyPermissionsResultDTO(int id, string displayName, int index) : base(id, displayName, index)
        {

        }
    }
}
