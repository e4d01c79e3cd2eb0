/*
 * Entity record pairing a principal with a site, holding the site id, site display name and
 * principal type; the principal's id and name fill the base Id and DisplayName.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class AddRemoveAdminsEntityDTO : EntityDTO
    {
        public int SiteId { get; set; }
        public string SiteDisplayName { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        /// <summary>
        /// Left null by the constructor and marked nullable for the generated TypeScript.
        /// </summary>
        [TypeScriptIsNullable]
        public AddRemoveAdminFailedActionReasonEnum? ErrorReason { get; set; }

        public AddRemoveAdminsEntityDTO(int principalId, string principalDisplayName, PrincipalTypeEnum principalType, int siteId, string siteDisplayName, int index) : base(principalId, principalDisplayName, index)
        {
            SiteId = siteId;
            SiteDisplayName = siteDisplayName;
            PrincipalType = principalType;
        }
    }
}
