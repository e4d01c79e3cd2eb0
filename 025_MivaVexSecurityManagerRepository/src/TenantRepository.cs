/*
 * Reads and updates tenant records and their metrics, mostly through a fresh SSMEntities context
 * per call, so nothing tracked is shared between methods. Tenants are soft-deleted through
 * MarkedForDeletion. The guid, audit, list and metrics queries skip soft-deleted tenants, but the
 * lookups by ID or guid that use First or Find still return them. AutoMapper either projects rows
 * inside the SQL query with ProjectTo or maps a loaded entity with Map. One count comes from a
 * stored procedure run through Dapper on a separate SQL connection.
 */
namespace MivaVex.SecurityManager.Repository
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading.Tasks;

    using AutoMapper;
    using AutoMapper.QueryableExtensions;

    using Dapper;

    using MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes;
    using MivaVex.SecurityManager.Base.Utilities;
    using MivaVex.SecurityManager.DataLayer;

    using TenantInfo = MivaVex.SecurityManager.Base.RepositoryDataTypes.TenantInfo;

    public class TenantRepository : ITenantRepository
    {
        protected readonly IMapper _mapper;

        public TenantRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        public async Task<Guid> GetTenantGuid(int id)
        {
            using (var entities = new SSMEntities())
            {
                // A missing or deleted tenant yields Guid.Empty, the default Guid value, rather
                // than an exception.
                return await entities.Tenants.Where(x => x.ID == id && x.MarkedForDeletion == false).Select(x => x.TenantGuid).FirstOrDefaultAsync();
            }
        }

        public async Task<Tuple<bool, DateTime?>> GetTenantAuditCollectionInfo(int id)
        {
            using (var entities = new SSMEntities())
            {
                // The filter requires StoreAuditLogs to be true, so a found row always means
                // auditing is on. The start time can still be null.
                var tenantAuditInfo = await
                    entities.Tenants.Where(x => x.ID == id && x.MarkedForDeletion == false && x.StoreAuditLogs == true)
                        .Select(x => new { x.StoreAuditLogs, x.AuditLogsCollectionStartTime }).FirstOrDefaultAsync();

                // A missing tenant, a deleted tenant and auditing switched off all give the same
                // result, (false, null).
                if (tenantAuditInfo == null)
                {
                    return new Tuple<bool, DateTime?>(false, null);
                }

                return new Tuple<bool, DateTime?>(true, tenantAuditInfo.AuditLogsCollectionStartTime);
            }
        }
        
        public TenantInfo GetTenantById(int id)
        {
            using (var entities = new SSMEntities())
            {
                // First throws when no tenant has this ID, and deleted tenants are not excluded.
                // Mapping runs while the context is still open.
                var tenant = entities.Tenants.First(x => x.ID == id);
                return _mapper.Map<Tenant, TenantInfo>(tenant);
            }
        }
        
        public async Task<IEnumerable<TenantMetricsData>> GetTenantMetricsData()
        {
            using (var entities = new SSMEntities())
            {
                return await entities.TenantMetrics.Where(x => x.Tenant.MarkedForDeletion == false)
                    .ProjectTo<TenantMetricsData>(_mapper.ConfigurationProvider).ToListAsync();
            }
        }

        public int CountLicensedUsers()
        {
            using (var entities = new SSMEntities())
            {
                var query = entities.TenantMetrics.Where(x => x.Tenant.MarkedForDeletion == false).Select(tm => tm.LicensedUsers);

                // In SQL, a SUM over no rows is NULL, which cannot be materialized into an int.
                // The Any check returns 0 for an empty set instead, at the cost of a second query.
                // Example: metrics rows of 5 and 7 licensed users sum to 12.
                return query.Any() ? query.Sum() : 0;
            }
        }

        public async Task<List<TenantInfo>> GetAll()
        {
            using (var context = new SSMEntities())
            {
                // Only tenants not marked for deletion are listed, projected to TenantInfo within
                // the query itself.
                return await context.Tenants.Where(t => t.MarkedForDeletion == false).ProjectTo<TenantInfo>(_mapper.ConfigurationProvider).ToListAsync();
            }
        }

        public async Task<TenantInfo> GetTenantByDatabaseId(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // FirstAsync throws when the ID is unknown. Deleted tenants are still returned.
                return await context.Tenants.Where(t => t.ID == tenantId).ProjectTo<TenantInfo>(_mapper.ConfigurationProvider).FirstAsync();
            }
        }

        public async Task<TenantInfo> GetTenantBySpId(Guid tenantSpId)
        {
            using (var context = new SSMEntities())
            {
                // The tenant is matched on TenantGuid. ConfigureAwait(false) lets the method
                // resume without the captured synchronization context.
                return await context.Tenants.Where(t => t.TenantGuid == tenantSpId).ProjectTo<TenantInfo>(_mapper.ConfigurationProvider).FirstAsync().ConfigureAwait(false);
            }
        }

        public async Task<TenantInfo> UpdateTenantSettings(TenantInfo tenantInfo)
        {
            using (var context = new SSMEntities())
            {
                // TenantInfo.TenantId holds the tenant's Guid, which is matched against
                // TenantGuid. FirstAsync throws when no tenant has it.
                var tenant = await context.Tenants.FirstAsync(t => t.TenantGuid == tenantInfo.TenantId);

                // Only these two settings are copied. The returned object is the caller's input,
                // not a fresh read from the database.
                tenant.StoreAuditLogs = tenantInfo.StoreAuditLogs;
                tenant.ScanOneDrive = tenantInfo.ScanOneDrive;

                context.SaveChanges();
            }

            return tenantInfo;
        }

        public bool IsTeamsProtectedApiEnabledForTenant(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                var tenant = context.Tenants.First(t => t.ID == tenantId);

                // The answer comes from the IsTeamsChatActivityEnabled column.
                return tenant.IsTeamsChatActivityEnabled;
            }
        }

        public async Task<long?> GetTotalTenantStorageMB(int tenantId)
        {
            using (var context = new SSMEntities())
            {
                // FindAsync looks up by primary key and yields null for an unknown ID, so the
                // tenant must exist. A null TotalStorageMB is returned as it is.
                var tenant = await context.Tenants.FindAsync(tenantId);

                return tenant.TotalStorageMB;
            }
        }

        public async Task UpdateTotalTenantStorage(int tenantId, long storageMB)
        {
            using (var context = new SSMEntities())
            {
                // The same precondition holds here: the tenant must exist for this ID.
                var tenant = await context.Tenants.FindAsync(tenantId);

                tenant.TotalStorageMB = storageMB;

                await context.SaveChangesAsync();
            }
        }

        public async Task<int> GetEnabledOneDriveCount(int tenantId)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                // This goes through Dapper on a separate SqlConnection rather than Entity
                // Framework. ExecuteScalarAsync returns the first column of the first row the
                // stored procedure produces.
                return await connection.OpenWithRetryAsync(c =>
                    c.ExecuteScalarAsync<int>("[dbo].[GetEnabledOneDriveCount]", new { TenantId = tenantId },
                        commandType: CommandType.StoredProcedure));
            }
        }

        public async Task<TenantInfo> DisconectTenant(Guid tenantGuid)
        {
            using (var context = new SSMEntities())
            {
                var tenant = await context.Tenants.FirstAsync(t => t.TenantGuid == tenantGuid);

                // This is a soft delete: the row stays, but queries that filter on
                // MarkedForDeletion stop returning it.
                tenant.MarkedForDeletion = true;

                context.SaveChanges();

                // The result is mapped from the updated entity after it has been saved.
                return _mapper.Map<Tenant, TenantInfo>(tenant);
            }
        }

        public async Task UpdateTeamsAppDeployed(Guid tenantGuid, bool isDeployed)
        {
            using (var context = new SSMEntities())
            {
                // FirstAsync throws when no tenant has this Guid. Tenants marked for deletion are
                // matched too.
                var tenant = await context.Tenants.FirstAsync(t => t.TenantGuid == tenantGuid);

                tenant.IsTeamsAppDeployed = isDeployed;

                await context.SaveChangesAsync();
            }
        }

        public async Task<bool> GetIsTeamsAppDeployed(Guid tenantGuid)
        {
            using (var context = new SSMEntities())
            {
                // As with the update, an unknown Guid throws and deleted tenants are still found.
                var tenant = await context.Tenants.FirstAsync(t => t.TenantGuid == tenantGuid);

                return tenant.IsTeamsAppDeployed;
            }
        }
    }
}
