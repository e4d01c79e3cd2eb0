/*
 * Reads and updates per-tenant license data: each method opens its own connection or context, runs
 * one query and disposes it, so calls share no state and need no order. Most methods pass a tenant
 * id, and sometimes a date cutoff or a table of rows, to a named stored procedure through Dapper
 * wrapped in OpenWithRetryAsync. Results come back as Dapper-mapped entry rows. Price infos are
 * the exception: they are read with an Entity Framework query over SubscribedSKUs.
 */
using AutoMapper;
using Azure;
using Dapper;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.DTO.Licenses;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.AccessRights;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.MetaOrgGroup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Resources;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.User;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Types;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    public class LicensesRepository : ILicensesRepository
    {
        private readonly IMapper _mapper;

        public LicensesRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// The cutoff is computed here as UTC now minus inactivityDays; for example, 30 gives the
        /// instant 30 days ago. Zero gives the current instant, and a negative value yields a
        /// future date. How the procedure uses the cutoff is decided in the database.
        /// </summary>
        public async Task<IEnumerable<LicenseUtilizationEntry>> GetLicensesOverviewOnTenant(int tenantId, int inactivityDays, System.Threading.CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // The await sits inside the using block, so the connection stays alive until the
                // query finishes and is disposed only afterwards.
                return await connection.OpenWithRetryAsync(x =>
                    x.QueryAsync<LicenseUtilizationEntry>(new CommandDefinition("[dbo].[GetLicensesOverviewOnTenant]",
                    parameters: new { TenantId = tenantId, InactiveDateFilter = DateTime.UtcNow.AddDays(-inactivityDays) },
                    commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken))
                );
            }
        }

        /// <summary>
        /// Takes only the tenant id, so unlike the overview and inactive-user queries there is no
        /// date cutoff.
        /// </summary>
        public async Task<IEnumerable<Microsoft365ActiveUserDetailEntry>> GetLicensesUsageByServiceOnTenant(int tenantId, System.Threading.CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(x =>
                    x.QueryAsync<Microsoft365ActiveUserDetailEntry>(new CommandDefinition("[dbo].[GetLicensesUsageByServiceOnTenant]",
                    parameters: new { TenantId = tenantId },
                    commandType: System.Data.CommandType.StoredProcedure,
                    cancellationToken: cancellationToken))
                );
            }
        }

        /// <summary>
        /// Same single-parameter pattern as the usage query, with rows mapped to LicensesCostEntry.
        /// </summary>
        public async Task<IEnumerable<LicensesCostEntry>> GetLicensesDistribution(int tenantId, System.Threading.CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(x =>
                    x.QueryAsync<LicensesCostEntry>(new CommandDefinition("[dbo].[GetLicensesDistribution]",
                    parameters: new { TenantId = tenantId },
                    commandType: System.Data.CommandType.StoredProcedure,
                    cancellationToken: cancellationToken))
                );
            }
        }

        /// <summary>
        /// Builds the same UTC cutoff as GetLicensesOverviewOnTenant, so passing equal
        /// inactivityDays to both yields matching date filters within the same call timing.
        /// </summary>
        public async Task<IEnumerable<LicensedInactiveUserObjectEntry>> GetInactiveUsersWithAssignedLicenses(int tenantId, int inactivityDays, System.Threading.CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(x => x.QueryAsync<LicensedInactiveUserObjectEntry>(new CommandDefinition("[dbo].[GetInactiveUsersWithAssignedLicensesOnTenant]",
                    parameters: new { TenantId = tenantId, InactiveDateFilter = DateTime.UtcNow.AddDays(-inactivityDays) },
                    commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken))
                );
            }
        }

        /// <summary>
        /// CopyToTable turns the whole sequence into a table-valued parameter, so every removal
        /// goes to the database in one procedure call. Which rows are removed is decided by the
        /// procedure. ExecuteAsync's affected-row count is discarded.
        /// </summary>
        public async Task RemoveUserLicenses(int tenantId, IEnumerable<UserLicenseEntry> userLicenses, System.Threading.CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync(x => x.ExecuteAsync(new CommandDefinition("[dbo].[RemoveUserLicenses]",
                    parameters: new { UserLicenses = userLicenses.CopyToTable().AsTableValuedParameter(), TenantId = tenantId },
                    commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken))
                );
            }
        }

        /// <summary>
        /// Unlike the other methods, this one uses an Entity Framework context and takes no
        /// cancellation token. The Select is translated into the query, so only the four projected
        /// columns are read.
        /// </summary>
        public async Task<IEnumerable<LicenseInfo>> GetLicensePriceInfos(int tenantId)
        {
            using (var context = new DataLayer.SSMEntities())
            {
                // ToListAsync materializes the rows before the context is disposed; returning the
                // unevaluated query would run it against a disposed context.
                return await context.SubscribedSKUs.Where(x => x.TenantID == tenantId).Select(x =>
                new LicenseInfo
                {
                    Name = x.DisplayName,
                    SkuId = x.SkuID,
                    PricePerUser = x.LicensePrice,
                    CustomPricePerUser = x.CustomLicensePrice
                }).ToListAsync();
            }
        }

        /// <summary>
        /// Only SkuId and CustomPricePerUser are projected into the table parameter, so Name and
        /// PricePerUser on the inputs never reach the database through this call.
        /// </summary>
        public async Task UpdateLicensePrices(int tenantId, IEnumerable<LicenseInfo> licenseInfos, System.Threading.CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                await connection.OpenWithRetryAsync(x => x.ExecuteAsync(new CommandDefinition("[dbo].[UpdateLicensePrices]",
                    parameters: new { LicenseInfos = licenseInfos.Select(l => new { SkuId = l.SkuId, CustomPricePerUser = l.CustomPricePerUser }).CopyToTable().AsTableValuedParameter(), TenantId = tenantId },
                    commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken))
                );
            }
        }
    }

}
