/*
 * Checks which Graph, SharePoint, Exchange Online and Management API permissions the service app
 * and the client app definitions request. The names helper turns each permission list into a map
 * from resource app id to permission names. The names are looked up through
 * GetAzurePermissionInfo, trimmed and sorted, so the asserts compare readable names instead of
 * ids.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.Business.AzureApplication;
using Xunit;

namespace Security.Tests.Business
{
    public class AzureAppDefinitionTests
    {
        private const string Graph = "00000003-0000-0000-c000-000000000000";
        private const string SharePoint = "00000003-0000-0ff1-ce00-000000000000";
        private const string ManagementApi = "c5393580-f805-4401-95e8-94b7a6ef2fc2";
        private const string ExchangeOnline = "00000002-0000-0ff1-ce00-000000000000";

        /// <summary>
        /// ToDictionary throws if one list holds the same resource app id twice. An id unknown to
        /// GetAzurePermissionInfo reads as null, so reading its Name fails.
        /// </summary>
        private static Dictionary<string, string[]> names(List<RequiredResourceAccess> permissions) =>
            permissions.ToDictionary(p => p.ResourceAppId,
                p => p.ResourceAccess.Select(a => MivaVexAzureAppBase.GetAzurePermissionInfo(a.Id).Name.Trim()).OrderBy(n => n).ToArray());

        [Fact]
        public void TheServiceAppAsksForApplicationRolesAndOnlyTheManagementApiScopes()
        {
            var serviceApp = new MivaVexPointPaaSServiceApp(null, "bootstrap");

            Dictionary<string, string[]> roles = names(serviceApp.GetApplicationPermissions());
            Dictionary<string, string[]> scopes = names(serviceApp.GetDelegatedPermissions());

            // Assert.Equal compares the key sequence in order, so this also depends on the order
            // in which the service app lists its resources.
            Assert.Equal(new[] { Graph, ManagementApi, SharePoint, ExchangeOnline }, roles.Keys);
            Assert.Equal(new[] { "AuditLog.Read.All", "Directory.Read.All", "Group.ReadWrite.All", "Reports.Read.All", "User.ReadWrite.All" }, roles[Graph]);
            Assert.Equal(new[] { "Sites.FullControl.All" }, roles[SharePoint]);
            Assert.Equal(new[] { "Mail.Send" }, roles[ExchangeOnline]);
            // The service app asks for delegated scopes from the Management API only.
            Assert.Equal(new[] { ManagementApi }, scopes.Keys);
            Assert.Equal(new[] { "ActivityFeed.Read", "ServiceHealth.Read" }, scopes[ManagementApi]);
        }

        [Fact]
        public void TheClientAppAsksForDelegatedScopesAndOnlyTheTeamsActivityRole()
        {
            var clientApp = new MivaVexPointPaaSClientApp(new[] { "https://point.example" }, "point.example", null, "bootstrap");

            Dictionary<string, string[]> roles = names(clientApp.GetApplicationPermissions());
            Dictionary<string, string[]> scopes = names(clientApp.GetDelegatedPermissions());

            // The client app's single application role is on Graph, and Assert.Single confirms no
            // other resource appears.
            Assert.Equal(new[] { "TeamsActivity.Send" }, roles[Graph]);
            Assert.Single(roles);
            Assert.Equal(new[] { Graph, SharePoint }, scopes.Keys);
            // Graph scopes are checked only by their count of nine and by the absence of the
            // role's name, so their exact set is not pinned down.
            Assert.Equal(9, scopes[Graph].Length);
            Assert.DoesNotContain("TeamsActivity.Send", scopes[Graph]);
            Assert.Equal(new[] { "AllSites.FullControl" }, scopes[SharePoint]);
        }

        [Fact]
        public void APermissionIdNamesItsScopeOrRole()
        {
            // Two different ids read back the same name, so a name alone does not identify a
            // permission.
            Assert.Equal("Mail.Send", MivaVexAzureAppBase.GetAzurePermissionInfo("b633e1c5-b582-4048-a93e-9f11b44c7e96").Name);
            Assert.Equal("Mail.Send", MivaVexAzureAppBase.GetAzurePermissionInfo("e383f46e-2787-4529-855e-0e479a3ffac0").Name);
            // An id not in the lookup reads as null rather than throwing.
            Assert.Null(MivaVexAzureAppBase.GetAzurePermissionInfo("00000000-0000-0000-0000-000000000000"));
        }
    }
}
