/*
 * Lists active users for one SharePoint object, which is chosen through the SharePoint objects
 * filter. mapVoyagerResults first turns the Voyager hit results into rows. It then adds zero-hit
 * rows for users who have access but made no hits, and sorts everything by hit count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(reportType: ReportTypeEnum.VoyagerSingleObjectActiveUsers, "Site Activity - Active Users")]
    public class VoyagerSingleObjectActiveUsers : VoyagerActiveUsersBase<ActiveUsersReportViewModel, IEnumerable<ActiveUsersReportViewModel>>
    {
        public VoyagerSingleObjectActiveUsers(IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository, IPrincipalService principalService, ISitesRepository sitesRepository, ISharePointObjectsRepository sharePointObjectsRepository, IPrincipalRepository principalRepository) : base(voyagerServiceClientFactory, tenantRepository, principalService,sitesRepository,sharePointObjectsRepository, principalRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Separate;
            this.registerFilter(filterId: BuiltinFilters.SharePointObjectsFilter);
        }
        

        /// <summary>
        /// sitesLookup is not used by this mapping. Only users present in usersLookup produce rows;
        /// hit results and access entries for unknown users are dropped.
        /// </summary>
        protected override IEnumerable<ActiveUsersReportViewModel> mapVoyagerResults(IEnumerable<UserHitResults> dataSource, Dictionary<Guid, SiteInfo> sitesLookup, Dictionary<string, UserInfo> usersLookup, Dictionary<int, List<string>> allUsersWithAccess)
        {
            List<ActiveUsersReportViewModel> result = new List<ActiveUsersReportViewModel>();
            // Only the first dictionary entry is used, and First() throws if allUsersWithAccess is
            // empty. The copy ignores case, so removals below match usernames regardless of
            // casing.
            HashSet<string> userAccessLookup = allUsersWithAccess.First().Value.ToHashSet(StringComparer.OrdinalIgnoreCase);
            foreach (UserHitResults userHitResult in dataSource)
            {
                if (usersLookup.ContainsKey(key: userHitResult.UserName))
                {
                    // Removing each user who has hits leaves only the access holders without hits
                    // for the second loop. A user with hits but no access entry still gets a row.
                    // A user with two hit results gets two rows.
                    if (userAccessLookup.Contains(userHitResult.UserName))
                        userAccessLookup.Remove(userHitResult.UserName);

                    var userInfo = usersLookup[key: userHitResult.UserName];
                    result.Add(new ActiveUsersReportViewModel()
                    {
                        Email = userInfo.Email,
                        Name = userInfo.DisplayName,
                        IsExternalUser = userInfo.ExternalUser,
                        SignInEnabled = userInfo.AccountEnabled,
                        IsDeleted = userInfo.IsDeleted,
                        Username = userInfo.Name,
                        UserHits = userHitResult.HitCount,
                        DatabaseId = userInfo.PrincipalID,
                        LastLoggedIn = userInfo.LastLoggedIn,
                        Department = userInfo.Department
                    });
                }
            }
            
            // Example: access {alice, bob} and hits {alice: 5, carol: 2}, with all three in
            // usersLookup, give rows alice 5 and carol 2 from the first loop and bob 0 from this
            // one.
            foreach (string userWithAccess in userAccessLookup)
            {
                if (!usersLookup.ContainsKey(userWithAccess)) continue;

                var userAccessInfo = usersLookup[userWithAccess];
                result.Add(new ActiveUsersReportViewModel()
                {
                    DatabaseId = userAccessInfo.PrincipalID,
                    Email = userAccessInfo.Email,
                    Name = userAccessInfo.DisplayName,
                    IsExternalUser = userAccessInfo.ExternalUser,
                    SignInEnabled = userAccessInfo.AccountEnabled,
                    IsDeleted = userAccessInfo.IsDeleted,
                    Username = userAccessInfo.Name,
                    UserHits = 0,
                    LastLoggedIn = userAccessInfo.LastLoggedIn,
                    Department = userAccessInfo.Department
                });
            }

            // OrderByDescending is stable, so users with equal hit counts keep their insertion
            // order. The zero-hit rows therefore come last in the order of the access set.
            return result.OrderByDescending(x => x.UserHits);
        }
    }
}
