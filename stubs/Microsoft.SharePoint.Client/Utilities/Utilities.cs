// Stand-in for Microsoft.SharePoint.Client.Utilities of the SharePoint client object model, which
// no registry here serves. The README names it.
using System;
using System.Linq;

namespace Microsoft.SharePoint.Client.Utilities
{
    [Flags]
    public enum PrincipalType
    {
        None = 0,
        User = 1,
        DistributionList = 2,
        SecurityGroup = 4,
        SharePointGroup = 8,
        All = 15
    }
}

namespace Microsoft.SharePoint.Client.Utilities
{
    [Flags]
    public enum PrincipalSource
    {
        None = 0,
        UserInfoList = 1,
        Windows = 2,
        MembershipProvider = 4,
        RoleProvider = 8,
        All = 15
    }

    public class PrincipalInfo
    {
        public int PrincipalId { get; set; }
        public string LoginName { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public PrincipalType PrincipalType { get; set; }
    }

    public static class Utility
    {
        /// <summary>Resolves among the users the web holds, by login name, e-mail or the name after
        /// the claims prefix; the result is null when none matches.</summary>
        public static ClientResult<PrincipalInfo> ResolvePrincipal(ClientRuntimeContext context, Web web, string input,
            PrincipalType scopes, PrincipalSource sources, UserCollection usersContainer, bool inputIsEmailOnly)
        {
            var users = usersContainer ?? web.SiteUsers;
            var match = users.AsEnumerable().FirstOrDefault(u => (scopes & u.PrincipalType) != 0 && (
                string.Equals(u.Email, input, StringComparison.OrdinalIgnoreCase) ||
                (!inputIsEmailOnly && (string.Equals(u.LoginName, input, StringComparison.OrdinalIgnoreCase) ||
                                       string.Equals(u.LoginName?.Substring(u.LoginName.IndexOf('|') + 1), input, StringComparison.OrdinalIgnoreCase)))));
            return new ClientResult<PrincipalInfo>(match == null ? null : new PrincipalInfo
            {
                PrincipalId = match.Id, LoginName = match.LoginName, DisplayName = match.Title, Email = match.Email, PrincipalType = match.PrincipalType
            });
        }
    }
}
