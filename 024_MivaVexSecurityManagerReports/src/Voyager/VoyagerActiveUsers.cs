/*
 * Builds the Active Users report as a two-level tree: one node per site, with that site's users as
 * children. mapVoyagerResults groups hit results by site, resolves each site through sitesLookup,
 * and adds a child for each hit whose username is in usersLookup. It then adds a zero-hit child
 * for each remaining user who has access to the site but recorded no hits. The base class supplies
 * the lookups and the list of users with access, and the constructor switches the report to a
 * table view.
 */
using AutoMapper;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Constants;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(
        ReportTypeEnum.VoyagerActiveUsersReport,
        name: "Active Users Report",
        reportDescription: "")]
    public class VoyagerActiveUsers :
        VoyagerActiveUsersBase<ActiveUsersReportViewModel, ActiveUsersReportViewModel>
    {
        public VoyagerActiveUsers(
            Business.Services.Factories.IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            IPrincipalService principalService,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository)
            : base(
                 voyagerServiceClientFactory,
                 tenantRepository,
                 principalService,
                 sitesRepository,
                 sharePointObjectsRepository,
                 principalRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Table;
        }


        protected override ActiveUsersReportViewModel mapVoyagerResults(
            IEnumerable<UserHitResults> dataSource,
            Dictionary<Guid, SiteInfo> sitesLookup,
            Dictionary<string, UserInfo> usersLookup,
            Dictionary<int, List<string>> allUsersWithAccess)
        {
            ActiveUsersReportViewModel result = new ActiveUsersReportViewModel();
            List<ActiveUsersReportViewModel> sites = new List<ActiveUsersReportViewModel>();
            foreach (var siteResults in dataSource.GroupBy(x => x.SiteId))
            {
                List<ActiveUsersReportViewModel> users = new List<ActiveUsersReportViewModel>();

                // SiteId is parsed into a Guid to index sitesLookup. Every row in the group shares
                // the same id, so the first row is enough.
                SiteInfo site = sitesLookup[new Guid(siteResults.First().SiteId)];
                // The access list is copied into a case-insensitive set so users can be removed
                // from it as they are matched. A site with no access entry gets an empty set and
                // so gains no zero-hit children.
                HashSet<string> _allUsersWithAccess = allUsersWithAccess.ContainsKey(site.DatabaseId) ? allUsersWithAccess[site.DatabaseId].ToHashSet(StringComparer.OrdinalIgnoreCase) : new HashSet<string>();

                foreach (var userResult in siteResults)
                {
                    // Hit rows for usernames missing from usersLookup produce no child and add
                    // nothing to the site total.
                    if (usersLookup.ContainsKey(userResult.UserName))
                    {
                        // Removing a user who has hits ensures the later loop adds only access
                        // holders who had no hits, so no user appears twice with both a real and a
                        // zero count.
                        if (_allUsersWithAccess.Contains(userResult.UserName))
                        {
                            _allUsersWithAccess.Remove(userResult.UserName);
                        }
                        UserInfo userInfo = usersLookup[userResult.UserName];
                        users.Add(new ActiveUsersReportViewModel
                        {
                            DatabaseId = userInfo.PrincipalID,
                            Email = userInfo.Email,
                            Name = userInfo.DisplayName,
                            IsExternalUser = userInfo.ExternalUser,
                            SignInEnabled = userInfo.AccountEnabled,
                            IsDeleted = userInfo.IsDeleted,
                            Username = userInfo.Name,

                            UserHits = userResult.HitCount
                        });
                    }
                }

                var siteResult = new ActiveUsersReportViewModel
                {
                    Name = site.SiteName,
                    DatabaseId = site.DatabaseId,
                    SiteType = site.SiteType,
                    EntityType = EntityTypeEnum.Site,

                    UserHits = users.Sum(x => x.UserHits)
                };
                // For access {a, b, c} and hits a=4, d=2, the set shrinks to {b, c}, and both are
                // added with 0 hits if usersLookup knows them.
                foreach (var userWithAccess in _allUsersWithAccess)
                {
                    if (usersLookup.ContainsKey(userWithAccess))
                    {
                        UserInfo userInfo = usersLookup[userWithAccess];
                        users.Add(new ActiveUsersReportViewModel
                        {
                            DatabaseId = userInfo.PrincipalID,
                            Email = userInfo.Email,
                            Name = userInfo.DisplayName,
                            IsExternalUser = userInfo.ExternalUser,
                            SignInEnabled = userInfo.AccountEnabled,
                            IsDeleted = userInfo.IsDeleted,
                            Username = userInfo.Name,

                            UserHits = 0
                        });
                    }
                }
                // Children are sorted by hits, so in that example the order is a(4), d(2), then b
                // and c at 0.
                siteResult.Children.AddRange(users.OrderByDescending(x => x.UserHits));
                sites.Add(siteResult);
            }
            result.Children.AddRange(sites);
            return result;
        }
    }
}
