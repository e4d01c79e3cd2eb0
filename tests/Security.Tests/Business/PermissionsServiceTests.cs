/*
 * Tests two PermissionsService actions against ClientContext objects whose site, users and lists
 * are filled in directly, with Moq mocks for the repositories and services. The first test makes
 * ensuring one requested user fail and checks which site admins get stored. RemoveUserFromLinks
 * builds a site served by a local HttpListener and runs the removal of user 11 from link group 50;
 * the last two tests call it with different objects and member lists, then check the progress
 * notifier or the stored group membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.SPO.Authentication;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class PermissionsServiceTests
    {
        /// <summary>Plays a site collection whose directory cannot resolve one login: ensuring
        /// that user fails, as SharePoint answers for an unknown user.</summary>
        private class SiteContext : ClientContext
        {
            /// <summary>
            /// The login suffix that ExecuteQuery treats as unknown to the site.
            /// </summary>
            private readonly string _unknownLogin;

            public SiteContext(string url, string unknownLogin) : base(url) { _unknownLogin = unknownLogin; }

            /// <summary>
            /// The base call runs the batch first. Then any site user whose login ends with the
            /// unknown login is taken out again, and the call throws the way SharePoint does for an
            /// unknown user.
            /// </summary>
            public override void ExecuteQuery()
            {
                base.ExecuteQuery();
                // EndsWith lets a claims-encoded login such as "i:0#.f|membership|" plus the
                // address still match.
                var unknown = Site.RootWeb.SiteUsers.FirstOrDefault(u => u.LoginName.EndsWith(_unknownLogin));
                if (unknown != null)
                {
                    // The user is removed before the throw, so the failed ensure leaves no site
                    // user behind for later batches.
                    Site.RootWeb.SiteUsers.Remove(unknown);
                    throw new ServerException($"The specified user {_unknownLogin} could not be found.");
                }
            }
        }

        // When adding a principal as site admin fails on a site, only the principals whose change
        // held there are stored as its admins.
        [Fact]
        public async Task AddRemoveAdminsFromSite_StoresOnlyTheAdminsAddedWhenOneAddFails()
        {
            const string url = "https://contoso.sharepoint.com/sites/finance";
            // The second requested user is the one the site cannot resolve.
            var context = new SiteContext(url, "bob@contoso.com");
            // The site owner, a site admin with Id 1, is also the site's only user and the current
            // user.
            context.Site.Owner = new User(context, null) { Id = 1, LoginName = "i:0#.f|membership|ann@contoso.com", IsSiteAdmin = true };
            context.Site.RootWeb.SiteUsers.AddItem(context.Site.Owner);
            context.Web.CurrentUser = context.Site.Owner;
            var auth = new Mock<IPointAuthenticationContext>();
            auth.Setup(a => a.GetClientContext(url)).Returns(context);
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetUser(1)).Returns(new UserDto { Id = 100 });
            // The first requested user resolves and the second fails; the test expects the failure
            // not to drop the first user's change.
            var requested = new List<PeoplePickerPrincipalDTO>
            {
                new PeoplePickerPrincipalDTO { DisplayId = "carl@contoso.com", PrincipalType = PrincipalTypeEnum.User },
                new PeoplePickerPrincipalDTO { DisplayId = "bob@contoso.com", PrincipalType = PrincipalTypeEnum.User }
            };
            var principals = new Mock<IPrincipalService>();
            // For tenant 1, the two requested users are ensured as principals 11 and 12, in
            // request order.
            principals.Setup(p => p.EnsurePeoplePickerPrincipals(1, requested)).ReturnsAsync(new EnsuredPrincipalsResult(requested, new[]
            {
                new PrincipalInfo { PrincipalID = 11, Name = "carl@contoso.com", PrincipalType = PrincipalTypeEnum.User },
                new PrincipalInfo { PrincipalID = 12, Name = "bob@contoso.com", PrincipalType = PrincipalTypeEnum.User }
            }));
            var crawlers = new Mock<ISharePointCrawlerFactory>();
            // The lambda form of Returns gives a new crawler on every Create call.
            crawlers.Setup(c => c.Create(1, security.Object, true)).Returns(() => new SharePointCrawler());
            // Collects every entry the service hands to AddSiteAdmins, across all calls.
            var stored = new List<SiteAdminEntry>();
            var sites = new Mock<ISitesRepository>();
            // Site 5 is a classic site at the same URL the authentication mock serves the context
            // for.
            sites.Setup(s => s.GetConnectedSiteCollectionByDbId(It.IsAny<IEnumerable<int>>()))
                .Returns(new[] { new SiteInfoLite { DatabaseId = 5, Url = url, SiteType = SiteTypeEnum.ClassicSite } });
            sites.Setup(s => s.AddSiteAdmins(It.IsAny<IEnumerable<SiteAdminEntry>>(), It.IsAny<CancellationToken>()))
                .Callback<IEnumerable<SiteAdminEntry>, CancellationToken>((entries, token) => stored.AddRange(entries))
                .Returns(Task.CompletedTask);
            // Only the dependencies this action uses are given.
            var service = new PermissionsService(auth.Object, security.Object, null, null, principals.Object, null, null, null,
                crawlers.Object, null, sites.Object, null, null, null, null);

            await service.AddRemoveAdminsFromSite(new AddRemoveAdminsDTO { TenantId = 1, Sites = new List<int> { 5 }, Principals = requested },
                Mock.Of<IProgressNotifier>());

            // Only principal 11 is stored; principal 12, whose ensure failed, is left out.
            Assert.Equal(new[] { 11 }, stored.Select(e => e.PrincipalID));
        }

        /// <summary>Removes user 11 from link group 50 on objects 1 (a site's root web) and 2 (an
        /// item of its list); the group's name points at the item, and the site answers 200.</summary>
        private static async Task RemoveUserFromLinks(List<PrincipalWithHierarchyInfo> linkMembers, IUnifiedGroupsRepository groups,
            IProgressNotifier notifier, params int[] objectIds)
        {
            // Random().Next(20000) gives 0 to 19999, so the port is 20000 to 39999.
            int port = 20000 + new Random().Next(20000);
            string url = $"http://127.0.0.1:{port}/sites/hr";
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Answers every request with an empty 200 response. Once Stop makes GetContext throw,
            // the catch ends the loop quietly.
            _ = Task.Run(() => { try { while (true) listener.GetContext().Response.Close(); } catch (Exception) { } });
            // UserAgent is static, so it is reset in the finally block below.
            PointAuthenticationManager.UserAgent = "SecurityTests";
            // The list item's UniqueId. It is also written into the link group's name, which is
            // how the group points at the item.
            var itemId = Guid.NewGuid();
            var context = new ClientContext(url);
            context.Site.Owner = new User(context, null) { Id = 1, LoginName = "i:0#.f|membership|ann@contoso.com" };
            // One list holding a single item, Id 3.
            var list = new List(context, null) { Id = Guid.NewGuid(), ItemCount = 1 };
            list.Items.AddItem(new ListItem(context, null) { Id = 3, ["UniqueId"] = itemId });
            context.Site.RootWeb.Lists.AddItem(list);
            var auth = new Mock<IPointAuthenticationContext>();
            auth.Setup(a => a.GetClientContext(url)).Returns(context);
            var identities = new Mock<IObjectIdentityService>();
            // Object 1 is the site collection. Object 2 is the list item, found by its list's Id
            // and the item's UniqueId.
            identities.Setup(i => i.CreateClientObjectIdentity(1)).ReturnsAsync(new ClientObjectIdentity { SiteUrl = url, ObjectType = SharePointObjectTypeEnum.SiteCollection });
            identities.Setup(i => i.CreateClientObjectIdentity(2)).ReturnsAsync(new ClientObjectIdentity
                { SiteUrl = url, ObjectType = SharePointObjectTypeEnum.ListItem, ListSpId = list.Id.ToString(), ListItemSpId = itemId.ToString() });
            var objects = new Mock<ISharePointObjectsRepository>();
            // Every object id resolves to an empty SharePointObjectInfo.
            objects.Setup(o => o.GetSharePointObjectByIdAsync(It.IsAny<int?>(), It.IsAny<CancellationToken>())).ReturnsAsync(new SharePointObjectInfo());
            var principals = new Mock<IPrincipalRepository>();
            // Link group 50 is named "SharingLink.", the item's UniqueId, ".Flexible.", and a
            // fresh Guid.
            principals.Setup(p => p.GetUser(50)).ReturnsAsync(new UserDto { Id = 50, Name = $"SharingLink.{itemId}.Flexible.{Guid.NewGuid()}" });
            principals.Setup(p => p.GetAllPrincipals(1, It.IsAny<List<int>>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new List<PrincipalInfo> { new PrincipalInfo { PrincipalID = 11, Name = "carl@contoso.com" } });
            // Who else is in link group 50 comes from the caller's list.
            principals.Setup(p => p.GetGroupMembers(1, It.IsAny<FilterValue<int>>(), It.IsAny<FilterValue<int>>(), It.IsAny<FilterValue<int>>(),
                It.IsAny<CancellationToken>(), It.IsAny<int>())).ReturnsAsync(linkMembers);
            var security = Mock.Of<IPointSecurityContext>();
            var crawlers = new Mock<ISharePointCrawlerFactory>();
            // The crawler setup matches only this exact security instance, the one passed to the
            // service.
            crawlers.Setup(c => c.Create(1, security, true)).Returns(() => new SharePointCrawler());
            var service = new PermissionsService(auth.Object, security, null, principals.Object, null, identities.Object, objects.Object, null,
                crawlers.Object, groups, null, null, null, null, null);

            try
            {
                // Builds one action per object id, each removing principal 11 from group 50.
                await service.RemoveUserFromSpecificSharingLink(new RemoveUserFromSpecificSharingLinkDTO { TenantId = 1, SharingLinks = objectIds
                    .Select(id => new RemoveUserFromLinkActionDTO { PrincipalId = 11, SPObjectID = id, AssociatedSharePointGroupID = 50 }).ToList() }, notifier);
            }
            finally
            {
                // The listener is stopped and the static reset even when the action throws.
                listener.Stop();
                PointAuthenticationManager.UserAgent = null;
            }
        }

        // Removing a link's last user also removes the link, and the job is still finished once.
        [Fact]
        public async Task RemoveUserFromSpecificSharingLink_FinishesTheJobOnceWhenTheEmptiedLinkIsRemoved()
        {
            var notifier = new Mock<IProgressNotifier>();

            // Only object 2, the item the group's name points at, is processed. The member list
            // holds one entry, principal 50.
            await RemoveUserFromLinks(new List<PrincipalWithHierarchyInfo> { new PrincipalWithHierarchyInfo { PrincipalID = 50 } },
                Mock.Of<IUnifiedGroupsRepository>(), notifier.Object, 2);

            // OnJobFinished must be raised exactly once, whatever its arguments.
            notifier.Verify(n => n.OnJobFinished(It.IsAny<object>(), It.IsAny<ProgressActionStateEnum>()), Times.Once);
        }

        // An earlier object's failure does not keep a later object's removed link users stored.
        [Fact]
        public async Task RemoveUserFromSpecificSharingLink_RemovesStoredMembershipOfALaterObjectAfterAnEarlierFails()
        {
            var groups = new Mock<IUnifiedGroupsRepository>();

            // Objects 1 and 2 in that order, with no other link members. By the test's own
            // comment, the site-collection object 1 is the earlier one that fails.
            await RemoveUserFromLinks(new List<PrincipalWithHierarchyInfo>(), groups.Object, Mock.Of<IProgressNotifier>(), 1, 2);

            // Principal 11's membership in group 50 must still be removed exactly once, for object
            // 2.
            groups.Verify(g => g.RemoveGroupMembership(50, 11), Times.Once);
        }
    }
}
