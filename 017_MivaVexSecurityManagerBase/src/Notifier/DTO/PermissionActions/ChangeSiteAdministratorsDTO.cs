/*
 * Entity record for a principal and a site that carries the admin type, principal type and site
 * identity, with IsAddAction as a single flag for the direction of the change. The constructor's
 * argument order (admin type, principal type, site id, site name, flag) differs from the property
 * order, so named arguments help avoid swaps.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class ChangeSiteAdministratorsDTO : EntityDTO
    {
        public int SiteId { get; set; }
        public string SiteDisplayName { get; set; }
        public AdminTypeEnum AdminType { get; set; }
        public bool IsAddAction { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }

        public ChangeSiteAdministratorsDTO(int id, string displayName, int index, AdminTypeEnum adminType, PrincipalTypeEnum principalType, int siteId, string siteDisplayName, bool isAddAction) : base(id, displayName, index)
        {
            AdminType = adminType;
            PrincipalType = principalType;
            SiteId = siteId;
            SiteDisplayName = siteDisplayName;
            IsAddAction = isAddAction;
        }
    }
}
