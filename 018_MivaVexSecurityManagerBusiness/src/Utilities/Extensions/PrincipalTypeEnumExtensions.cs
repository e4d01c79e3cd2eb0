/*
 * Classifies principal types. One method maps each type to an entity-type category. Two predicates
 * test for group kinds. IsAadGroupType builds on IsAadGroupWithConnectedSiteType, so AadGroup,
 * AadGroupWithConnectedSite and UnifiedGroup all count as AAD groups, and only the last two count
 * as groups with a connected site.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Business.Utilities.Extensions
{
    public static class PrincipalTypeEnumExtensions
    {
        public static EntityTypeEnum MapToEntityType(this PrincipalTypeEnum principalType)
        {
            switch (principalType)
            {
                // Users and every group kind except SharePoint groups share the User entity
                // category.
                case PrincipalTypeEnum.User:
                case PrincipalTypeEnum.SecurityGroup:
                case PrincipalTypeEnum.AadGroupWithConnectedSite:
                case PrincipalTypeEnum.AadGroup:
                case PrincipalTypeEnum.UnifiedGroup:
                {
                    return EntityTypeEnum.User;
                }
                case PrincipalTypeEnum.SharePointGroup:
                {
                    return EntityTypeEnum.SPGroup;
                }
                // Any other value, including one not named in the enum, falls back to All.
                default:
                {
                    return EntityTypeEnum.All;
                }
            }
        }

        public static bool IsAadGroupType(this PrincipalTypeEnum type)
        {
            if (type == PrincipalTypeEnum.AadGroup || IsAadGroupWithConnectedSiteType(type))
            {
                return true;
            }

            return false;
        }

        public static bool IsAadGroupWithConnectedSiteType(this PrincipalTypeEnum type)
        {
            // UnifiedGroup is treated exactly like AadGroupWithConnectedSite here.
            if (type == PrincipalTypeEnum.AadGroupWithConnectedSite || type == PrincipalTypeEnum.UnifiedGroup)
            {
                return true;
            }

            return false;
        }
    }
}
