/*
 * Adds the claims prefix that matches a principal type to an id, leaving ids that already contain
 * it untouched.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class O365Utils
    {
        public static string GetNameWithClaimsForPrincipal(this string id, PrincipalTypeEnum principalType)
        {
            string prefix = "";
            switch (principalType)
            {
                case PrincipalTypeEnum.O365Group:
                case PrincipalTypeEnum.TeamsGroup:
                    prefix = "c:0o.c|federateddirectoryclaimprovider|";
                    break;
                case PrincipalTypeEnum.SecurityGroup:
                case PrincipalTypeEnum.AdminRoles:
                    prefix = "c:0t.c|tenant|";
                    break;
                // Other types get an empty prefix; since every string contains "", the id comes
                // back unchanged.
                default:
                    prefix = string.Empty;
                    break;                
            }            
            // Example: "abc" as SecurityGroup becomes "c:0t.c|tenant|abc"; a null id is returned
            // as null.
            if (id == null || id.Contains(prefix))
                return id;
            else
                return prefix + id;
        }
    }
}
