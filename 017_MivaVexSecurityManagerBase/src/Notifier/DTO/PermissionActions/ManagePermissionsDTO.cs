/*
 * Entity record for a principal's permissions on an object within a site. It has two constructors:
 * a bare one that leaves every extra field at its default, and a full one that fills them.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class ManagePermissionsDTO : EntityDTO
    {
        public PrincipalTypeEnum PrincipalType { get; set; }
        public int SpObjectId { get; set; }
        public string SpObjectDisplayName { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public ManageUserPermissionsActionEnum? ActionType { get; set; }
        public List<string> ObjectsAssigned { get; set; }

        public ManagePermissionsDTO(int principalId, string principalDisplayName, int index) : base(principalId, principalDisplayName, index)
        {
        }

        /// <summary>
        /// objectsAssigned and actionType are optional and stay null when omitted.
        /// </summary>
        public ManagePermissionsDTO(int principalId, string principalDisplayName, int index, PrincipalTypeEnum principalType, int spObjectId, string spObjectName, int siteId, string siteName, List<string> objectsAssigned = null, ManageUserPermissionsActionEnum? actionType = null) : base(principalId, principalDisplayName, index)
        {
            PrincipalType = principalType;

            // Only the User principal type sets EntityType; any other type leaves it null, so a
            // group, for example, reaches the client with no entity type.
            if (principalType == PrincipalTypeEnum.User)
            {
                EntityType = EntityTypeEnum.User;
            }

            SpObjectId = spObjectId;
            SpObjectDisplayName = spObjectName;
            SiteId = siteId;
            SiteName = siteName;
            ObjectsAssigned = objectsAssigned;
            ActionType = actionType;
        }
    }
}
