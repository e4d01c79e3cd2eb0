/*
 * Refreshes the stored last sign-in time of external users, tenant by tenant. For each tenant, it
 * loads the external users held for that tenant and keeps the ones worth checking. It then asks a
 * Graph tenant loader for their latest sign-in dates and writes back only dates newer than the
 * stored ones. A failure for one tenant is logged and the loop moves on to the next.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class ExternalUsersLastLoggedInJob : IJob
    {
        /// <summary>
        /// Tenant repository
        /// </summary>
        private readonly Base.Interfaces.Repositories.ITenantRepository _tenantRepository;

        /// <summary>
        /// Principal repository
        /// </summary>
        private readonly IPrincipalRepository _principalRepository;

        public ExternalUsersLastLoggedInJob(
            Base.Interfaces.Repositories.ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository)
        {
            _tenantRepository = tenantRepository;
            _principalRepository = principalRepository;
        }

        public void Execute()
        {
            // IJob.Execute is synchronous, so the async work is blocked on here. GetResult
            // rethrows the original exception rather than an AggregateException.
            executeInternal().GetAwaiter().GetResult();
        }

        private async Task executeInternal()
        {
            var tenants = await _tenantRepository.GetAll();

            foreach (var tenant in tenants)
            {
                // Get all AAD external users
                try
                {
                    // DatabaseId addresses the tenant in the repository, while TenantId is used
                    // for the app-only authentication context further down. The filter below drops
                    // users without an Id because the sign-in query is keyed by Id, and it treats
                    // a null AccountEnabled as enabled. A user last seen thirty hours ago is
                    // checked again; one seen two hours ago is not.
                    var allExternalUsersAAD = (await _principalRepository.GetAllExternalUsersFromAAD(tenant.DatabaseId, System.Threading.CancellationToken.None)).ToList();

                    // Check only active users without a last LoggedIn time or with one older than a day
                    var filteredExtUsers = allExternalUsersAAD.Where(e => e.Id.HasValue && !e.IsDeleted && e.AccountEnabled != false && (!e.LastLoggedIn.HasValue || e.LastLoggedIn.Value < DateTime.UtcNow.AddDays(-1))).ToList();

                    // If there are not external users do nothing
                    if (!filteredExtUsers.Any())
                    {
                        continue;
                    }

                    // Get signIn info from graph for the filtered users
                    var signInInformation = await GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenant.TenantId), true).GetLatestExternalUsersSignInDates(filteredExtUsers.Select(e => e.Id.Value));

                    // Users absent from the returned dictionary are left untouched. A stored time
                    // equal to or later than the Graph time is skipped, so only strictly newer
                    // dates are written.
                    var usersWithModifiedLastLoggedInTimeList = new List<Base.RepositoryDataTypes.SimplePrincipalTypeDTO>();

                    foreach (var principal in filteredExtUsers)
                    {
                        if (principal.Id.HasValue)
                        {
                            if (signInInformation.ContainsKey(principal.Id.Value))
                            {
                                if (principal.LastLoggedIn.HasValue && principal.LastLoggedIn.Value >= signInInformation[principal.Id.Value])
                                {
                                    continue;
                                }

                                var principalUpdate = new Base.RepositoryDataTypes.SimplePrincipalTypeDTO
                                {
                                    Id = principal.Id.Value,
                                    LastLoggedIn = signInInformation[principal.Id.Value]
                                };
                                usersWithModifiedLastLoggedInTimeList.Add(principalUpdate);
                            }
                        }
                    }

                    // Perform update
                    if (usersWithModifiedLastLoggedInTimeList.Any())
                    {
                        // One batched write per tenant, skipped when nothing changed.
                        await _principalRepository.SetLastUserAADLogins(tenant.DatabaseId, usersWithModifiedLastLoggedInTimeList, System.Threading.CancellationToken.None);
                    }
                }
                catch (Exception e)
                {
                    LogManager.WriteException(e, $"There was an error while executing GetLatestExternalUsersSignInDates");
                }
            }
        }
    }
}
