/*
 * Turns a site collection's principals into crawler entries and passes them to ICrawlerRepoHelper.
 * Primary and secondary admins come from the site; other admins, users, SharePoint groups with
 * their settings and members, and Azure AD security groups come from the root web. Calls made on a
 * non-root web return without writing anything. Users are deduplicated twice, by Azure AD object
 * ID and by login name, and only entries that survive both are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    public class PrincipalsManager
    {
        private readonly ICrawlerRepoHelper _crawlerRepo;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        /// <summary>
        /// Filled only by ProcessPrincipalsOnWeb; keys ignore case, so "ABC" and "abc" share one
        /// entry, and a repeated login name overwrites the earlier ID.
        /// </summary>
        public Dictionary<string, int> SPGroupIDLookup = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public PrincipalsManager(ICrawlerRepoHelper crawlerRepo, ISystemPrincipalsService systemPrincipalsService)
        {
            _crawlerRepo = crawlerRepo;
            _systemPrincipalsService = systemPrincipalsService;
        }
        /// <summary>
        /// The primary admin gets AdminType 0 and the secondary 1; a missing one is left out, and
        /// the insert still runs with an empty list. Any failure, the insert included, is rethrown
        /// as PermissionLoadException with the same message and the original as inner exception.
        /// </summary>
        public void ProcessSiteAdministrators(ClientSite site)
        {
            try
            {
                var siteAdmins = new List<ISiteAdministratorsCrawlerEntry>();

                if (site.PrimaryAdministrator != null)
                {
                    siteAdmins.Add(new SiteAdministratorsCrawlerEntry { PrincipalSharePointID = site.PrimaryAdministrator.ID, AdminType = 0 });
                }
                if (site.SecondaryAdministrator != null)
                {
                    siteAdmins.Add(new SiteAdministratorsCrawlerEntry { PrincipalSharePointID = site.SecondaryAdministrator.ID, AdminType = 1 });
                }
                _crawlerRepo.InsertSiteCollectionAdministrators(siteAdmins);
            }
            catch (Exception ex)
            {
                throw new PermissionLoadException(ex.Message, ex);
            }
        }
        /// <summary>
        /// Each site admin gets AdminType 2, except the user whose ID equals ignoredScAdminId (null
        /// skips none, 7 drops ID 7) and principals ignored by login name. Failures here are not
        /// wrapped, unlike in the other overload.
        /// </summary>
        public void ProcessSiteAdministrators(ClientWeb clientWeb, int? ignoredScAdminId)
        {
            if (!clientWeb.IsRootWeb)
            {
                return;
            }
            var siteAdmins = new List<ISiteAdministratorsCrawlerEntry>();
            foreach (var clientUser in clientWeb.SiteAdministrators)
            {
                if (ignoredScAdminId != null && clientUser.ID == ignoredScAdminId.Value)
                    continue;
                if (_systemPrincipalsService.ShouldIgnorePrincipal(clientUser.LoginName))
                    continue;
                siteAdmins.Add(new SiteAdministratorsCrawlerEntry { PrincipalSharePointID = clientUser.ID, AdminType = 2 });
            }
            _crawlerRepo.InsertSiteCollectionAdministrators(siteAdmins);
        }
        public void ProcessPrincipalsOnWeb(ClientWeb clientWeb)
        {
            if (!clientWeb.IsRootWeb)
                return;
            var siteGruoupCrawlerEntries = new List<SiteGroupCrawlerEntry>();
            var groupMembers = new List<ISiteGroupMembers>();
            var usersInWeb = clientWeb.SiteUsers.ToList();

            // One set is keyed by AAD object ID, where entries without an ID never match and so
            // all stay; the other is keyed by login name, ignoring case. Each set keeps the first
            // entry for a key.
            var userCrawlerEntries = new HashSet<SiteUserCrawlerEntry>(SiteUserCrawlerEntry.AADObjectIDComparer);
            var aadUserCrawlerEntries = new HashSet<SiteUserCrawlerEntry>(SiteUserCrawlerEntry.LoginNameComparer);
            foreach (var user in usersInWeb)
            {
                if (_systemPrincipalsService.ShouldIgnorePrincipal(user))
                    continue;

                // Plus signs are escaped before URL decoding so a literal plus is not turned into
                // a space, e.g. a+b%40c becomes a+b@c; the ?. skips Replace when no name comes
                // back.
                var userLoginName = HttpUtility.UrlDecode(PrincipalNameResolver.GetFullUserName(user)?.Replace("+", "%2B"));
                var userCrawlerEntry = new SiteUserCrawlerEntry
                {
                    DisplayName = user.Name,
                    Email = user.Email,
                    ExternalUser = user.IsExternalUser,
                    LoginName = userLoginName,
                    PrincipalTypeID = (int)user.Type,
                    PrincipalSharePointID = user.ID,
                    AADObjectID = user.AADObjectID
                };
                userCrawlerEntries.Add(userCrawlerEntry);
                aadUserCrawlerEntries.Add(userCrawlerEntry);
            }

            // Intersect compares by reference, since SiteUserCrawlerEntry does not override
            // Equals, so it keeps entries that came first for both their AAD ID and their login
            // name. Example: A (login x, ID G1), B (y, G1) and C (x, no ID) leave A and C in the
            // first set and A and B in the second, so only A is stored. The query is deferred and
            // runs again each time it is enumerated.
            var intersection = userCrawlerEntries.Intersect(aadUserCrawlerEntries);

            // Ignored groups are filtered lazily as the loop enumerates.
            IEnumerable<ClientGroup> groupsInWeb = clientWeb.SiteGroups.Where(x => !_systemPrincipalsService.ShouldIgnorePrincipal(x));
            foreach (var group in groupsInWeb)
            {
                var groupEntry = new SiteGroupCrawlerEntry
                {
                    DisplayName = group.Name,
                    Email = group.Email,
                    LoginName = PrincipalNameResolver.GetFullUserName(group),
                    GroupSharingLinkKindID = group.GroupSharingLinkKind.HasValue ? (int?)group.GroupSharingLinkKind.Value : null,
                    Description = group.Description,
                    AllowMembersEditMembership = group.AllowMembersEditMembership,
                    AllowRequestToJoinLeave = group.AllowRequestToJoinLeave,
                    AutoAcceptRequestToJoinLeave = group.AutoAcceptRequestToJoinLeave,
                    OnlyAllowMembersViewMembership = group.OnlyAllowMembersViewMembership,
                    OwnerLoginName = group.Owner.LoginName,
                    MembershipRequestEmails = group.RequestToJoinLeaveEmailSetting,
                    SharePointGroupID = group.ID
                };
                siteGruoupCrawlerEntries.Add(groupEntry);
                SPGroupIDLookup[groupEntry.LoginName] = groupEntry.SharePointGroupID;
                // Each user in the group becomes one membership row holding the group's and the
                // user's SharePoint IDs; ignored users are not filtered here.
                List<ISiteGroupMembers> groupMemberCrawlerEntries = group.Users.Select(x =>
                    (ISiteGroupMembers)new GroupMembers { SharePointParentID = groupEntry.SharePointGroupID, SharePointChildID = x.ID }).ToList();
                groupMembers.AddRange(groupMemberCrawlerEntries);
            }

            // Users are written before groups, then group settings, memberships and finally
            // security groups.
            _crawlerRepo.InsertSiteCollectionPrincipals(intersection.Cast<ISitePrincipalCrawlerEntry>());
            _crawlerRepo.InsertSiteCollectionPrincipals(siteGruoupCrawlerEntries.Cast<ISitePrincipalCrawlerEntry>());
            _crawlerRepo.InsertGroupSettings(siteGruoupCrawlerEntries.Cast<IGroupSettingsCrawlerEntry>());

            _crawlerRepo.InsertGroupMembers(groupMembers);

            // Security groups are the stored user entries whose principal type counts as an Azure
            // AD group and whose login name ends in a GUID segment.
            _crawlerRepo.InsertSecurityGroups(intersection.Where(x =>
                ((PrincipalTypeEnum)x.PrincipalTypeID).IsAadGroupType() && x.IsValidSecurityGroup()).Cast<IConnectedSecurityGroupCrawlerEntry>());
        }

        private class SiteAdministratorsCrawlerEntry : ISiteAdministratorsCrawlerEntry
        {
            public int PrincipalSharePointID { get; set; }
            public int AdminType { get; set; }
        }


        /// <summary>
        /// Serves as both a principal row and a security group row; GroupSharingLinkKindID is
        /// always null for users.
        /// </summary>
        public class SiteUserCrawlerEntry : ISitePrincipalCrawlerEntry, IConnectedSecurityGroupCrawlerEntry
        {
            public static IEqualityComparer<SiteUserCrawlerEntry> LoginNameComparer { get; } = new LoginNameEqualityComparer();
            public static IEqualityComparer<SiteUserCrawlerEntry> AADObjectIDComparer { get; } = new AADObjectIDEqualityComparer();
            public string LoginName { get; set; }
            private Guid? _groupObjectID;
            public string DisplayName { get; set; }
            public int PrincipalTypeID { get; set; }
            public string Email { get; set; }
            public bool ExternalUser { get; set; }
            public int? GroupSharingLinkKindID => null;
            public int PrincipalSharePointID { get; set; }
            public Guid? AADObjectID { get; set; }

            /// <summary>
            /// Parsed on first read from the text after the last '|' in LoginName and cached,
            /// Guid.Empty included, so later LoginName changes are not seen. "x|y|" followed by a
            /// GUID yields that GUID, while "x|name" or "x|y|" yields Guid.Empty. A null LoginName
            /// makes Split throw.
            /// </summary>
            public Guid GroupObjectID
            {
                get
                {
                    if (_groupObjectID != null)
                    {
                        return _groupObjectID.Value;
                    }

                    var lastClaimValue = LoginName.Split('|').LastOrDefault();
                    if (string.IsNullOrEmpty(lastClaimValue))
                    {
                        _groupObjectID = Guid.Empty;
                    }
                    else
                    {
                        if (Guid.TryParse(lastClaimValue, out Guid parsedGuid))
                        {
                            _groupObjectID = parsedGuid;
                        }
                        else
                        {
                            _groupObjectID = Guid.Empty;
                        }
                    }

                    return _groupObjectID.Value;
                }
            }

            public bool IsValidSecurityGroup()
            {
                return GroupObjectID != Guid.Empty;
            }

            /// <summary>
            /// Matching uses the invariant culture and ignores case. Two null login names are equal
            /// and both hash to 0, and entries of different runtime types never match.
            /// </summary>
            private sealed class LoginNameEqualityComparer : IEqualityComparer<SiteUserCrawlerEntry>
            {
                public bool Equals(SiteUserCrawlerEntry x, SiteUserCrawlerEntry y)
                {
                    if (ReferenceEquals(x, y)) return true;
                    if (ReferenceEquals(x, null)) return false;
                    if (ReferenceEquals(y, null)) return false;
                    if (x.GetType() != y.GetType()) return false;
                    return string.Equals(x.LoginName, y.LoginName, StringComparison.InvariantCultureIgnoreCase);
                }

                public int GetHashCode(SiteUserCrawlerEntry obj)
                {
                    return (obj.LoginName != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.LoginName) : 0);
                }
            }

            /// <summary>
            /// Two entries without an AAD object ID are never equal, although both hash to 0, so
            /// the set keeps all of them; a null ID never matches a set one.
            /// </summary>
            private sealed class AADObjectIDEqualityComparer : IEqualityComparer<SiteUserCrawlerEntry>
            {
                public bool Equals(SiteUserCrawlerEntry x, SiteUserCrawlerEntry y)
                {
                    if (ReferenceEquals(x, y)) return true;
                    if (ReferenceEquals(x, null)) return false;
                    if (ReferenceEquals(y, null)) return false;
                    if (x.GetType() != y.GetType()) return false;
                    if (!x.AADObjectID.HasValue && !y.AADObjectID.HasValue) return false;
                    return x.AADObjectID == y.AADObjectID;
                }

                public int GetHashCode(SiteUserCrawlerEntry obj)
                {
                    return obj.AADObjectID.GetHashCode();
                }
            }
        }

        private class GroupMembers : ISiteGroupMembers
        {
            public int SharePointParentID { get; set; }
            public int SharePointChildID { get; set; }
        }

        /// <summary>
        /// The principal type is fixed to SharePointGroup and PrincipalSharePointID mirrors
        /// SharePointGroupID. Groups never carry an AAD object ID and never count as external.
        /// </summary>
        private class SiteGroupCrawlerEntry : ISitePrincipalCrawlerEntry, IGroupSettingsCrawlerEntry
        {
            public string LoginName { get; set; }
            public string Description { get; set; }
            public string OwnerLoginName { get; set; }
            public int SharePointGroupID { get; set; }
            public bool AllowMembersEditMembership { get; set; }
            public bool OnlyAllowMembersViewMembership { get; set; }
            public bool AutoAcceptRequestToJoinLeave { get; set; }
            public bool AllowRequestToJoinLeave { get; set; }
            public string MembershipRequestEmails { get; set; }
            public string DisplayName { get; set; }
            public int PrincipalTypeID => (int)PrincipalTypeEnum.SharePointGroup;
            public string Email { get; set; }
            public bool ExternalUser => false;
            public int? GroupSharingLinkKindID { get; set; }
            public int PrincipalSharePointID => SharePointGroupID;
            public Guid? AADObjectID => null;
        }
    }
}
