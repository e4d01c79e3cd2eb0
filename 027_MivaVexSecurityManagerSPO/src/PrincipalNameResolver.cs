/*
 * Classifies and trims SharePoint login names. A name counts as claims-encoded when it starts with
 * "i:" or "c:", ignoring case. Claim prefixes are stripped so a user principal is shown by its
 * bare login. An account name can be resolved to its full login through a server query that
 * retries.
 */
using System;
using Microsoft.SharePoint.Client.Utilities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.SPO
{
    public class PrincipalNameResolver
    {
        /// <summary>
        /// Returns true only when the name is claims-encoded and its lowercased text contains
        /// ".w|". The out flag reports the prefix check alone, so "i:0#.w|dom\bob" gives true with
        /// flag true, and "dom\bob" gives false with flag false.
        /// </summary>
        public static bool CheckIfWindowsClaims(string loginName, out bool wasClaimsEncoded)
        {
            if (loginName.StartsWith("i:", StringComparison.OrdinalIgnoreCase)
                || loginName.StartsWith("c:", StringComparison.OrdinalIgnoreCase)
            ) //; this means it is a claims encoded
            {
                wasClaimsEncoded = true;
                return loginName.ToLower().Contains(".w|");
            }

            wasClaimsEncoded = false;
            return false;
        }

        /// <summary>
        /// Discards the Windows result and returns only the prefix-based claims flag.
        /// </summary>
        public static bool CheckIfClaims(string loginName)
        {
            var claimsEncoded = false;
            CheckIfWindowsClaims(loginName, out claimsEncoded);
            return claimsEncoded;
        }


        public static string GetFullUserName(Base.Model.ClientPrincipal principal)
        {
            try
            {
                // Only ClientUser principals of type Users are trimmed. Other user types and other
                // principals return LoginName unchanged, and any exception is logged before
                // falling back to the raw LoginName.
                if (principal is ClientUser user)
                {
                    if (user.Type == PrincipalTypeEnum.Users)
                    {
                        return GetPureLoginNameForUser(principal.LoginName);
                    }

                    return user.LoginName;
                }

                return principal.LoginName;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
            }

            return principal.LoginName;
        }

        public static string GetPureLoginNameForUser(string loginName)
        {
            if (loginName == null)
            {
                return null;
            }

            if (loginName.ToLower().Contains("membership|"))
            {
                var displayName = loginName.Substring(loginName.IndexOf("membership|") + 11);
                if (displayName.StartsWith("live.com#"))
                {
                    displayName = displayName.Replace("live.com#", "");
                }

                return displayName;
            }

            // Keeps the text after the first "|", so "i:0#.w|dom\bob" gives "dom\bob".
            if (loginName.ToLower().Contains("w|"))
            {
                return loginName.Substring(loginName.IndexOf("|") + 1);
            }

            return loginName;
        }

        /// <summary>
        /// Asks the server to resolve the name as a user or security group from any principal
        /// source. It runs the query through ExecuteQueryCustomMivaVex with up to 5 retries and
        /// returns the input unchanged when nothing resolves.
        /// </summary>
        public static string ConvertToClaim(ClientWeb web, string samAccountName, bool isAdGroup = false)
        {
            var sc = web.Web;
            var res = Utility.ResolvePrincipal(sc.Context, sc, samAccountName,
                PrincipalType.User | PrincipalType.SecurityGroup,
                PrincipalSource.All, null, !isAdGroup);
            sc.Context.ExecuteQueryCustomMivaVex(5);

            if (res != null && res.Value != null)
            {
                return res.Value.LoginName;
            }

            return samAccountName;
        }
    }
}
