/*
 * Checks that walking a site's root web with PrincipalsManager stores a site user flagged as a
 * security group with the security-group principal type. A ClientContext is given a site owner and
 * one site user, then reaches ClientSite through a mocked authentication context. The repository
 * mock collects every batch of principals that PrincipalsManager inserts, so the test can look up
 * the stored entry by its SharePoint id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Utilities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Model;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class PrincipalsManagerTests
    {
        // A directory security group among the site users (not a Microsoft 365 group) is stored
        // with the security group type, not as a SharePoint group.
        [Fact]
        public void ProcessPrincipalsOnWeb_StoresADirectorySecurityGroupAsASecurityGroup()
        {
            const string url = "https://contoso.sharepoint.com/sites/finance";
            var context = new ClientContext(url);
            // The owner is a plain user with id 1, so the site user with id 7 is the only security
            // group the assertion can find.
            context.Site.Owner = new User(context, null) { Id = 1, LoginName = "i:0#.f|membership|ann@contoso.com", PrincipalType = PrincipalType.User };
            context.Site.RootWeb.SiteUsers.AddItem(new User(context, null) { Id = 7, Title = "Finance team", LoginName = "c:0t.c|tenant|6a1d0c3e-5f2b-4c8e-9d7a-1b2c3d4e5f60", PrincipalType = PrincipalType.SecurityGroup });
            var auth = new Mock<IPointAuthenticationContext>();
            // GetClientContext is matched only for this exact URL, so ClientSite.Open must ask for
            // the same URL the context was built with; any other URL gets Moq's default of null.
            auth.Setup(a => a.GetClientContext(url)).Returns(context);
            var site = ClientSite.Open(Guid.Empty, url, auth.Object, SiteTypeEnum.ClassicSite);
            var stored = new List<ISitePrincipalCrawlerEntry>();
            var repo = new Mock<ICrawlerRepoHelper>();
            // The callback appends each inserted batch to stored, so entries from several insert
            // calls are all searched.
            repo.Setup(r => r.InsertSiteCollectionPrincipals(It.IsAny<IEnumerable<ISitePrincipalCrawlerEntry>>()))
                .Callback<IEnumerable<ISitePrincipalCrawlerEntry>>(entries => stored.AddRange(entries));

            new PrincipalsManager(repo.Object, Mock.Of<ISystemPrincipalsService>()).ProcessPrincipalsOnWeb(site.RootWeb);

            // Single throws if no entry, or more than one entry, carries SharePoint id 7, so the
            // test also fails when the group is dropped or stored twice.
            Assert.Equal((int)PrincipalTypeEnum.SecurityGroup, stored.Single(e => e.PrincipalSharePointID == 7).PrincipalTypeID);
        }
    }
}
