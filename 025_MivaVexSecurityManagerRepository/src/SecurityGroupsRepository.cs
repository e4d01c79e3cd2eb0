/*
 * Reads security-group data through SQL Server stored procedures and switches a connected group
 * between the active and archived states. The two read methods each open their own connection with
 * SqlUtilities, run one procedure through Dapper inside OpenWithRetryAsync and map the rows to
 * result types. The two state methods each use a fresh SSMEntities context, load one group by
 * tenant and object id, adjust its State and save. The calls share no state apart from the
 * injected mapper, so they need no set order.
 */
using AutoMapper;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.Standard.Reflection;
using MivaVex.SecurityManager.DataLayer;
using System.Data.Entity;

namespace MivaVex.SecurityManager.Repository
{
    public class SecurityGroupsRepository : ISecurityGroupsRepository
    {
        private readonly IMapper _mapper;

        public SecurityGroupsRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        public async Task<IEnumerable<SecurityGroupOverviewData>> GetSecurityGroupsOverviewData(int tenantId, PointUserGroupPermissions groupPermissions, CancellationToken cancellationToken)
        {
            // When the caller holds no group permissions, an empty list is returned and the
            // database is never contacted.
            if (!groupPermissions.HasAnyPermission)
            {
                return new List<SecurityGroupOverviewData>();
            }
            var filterParams = new
            {
                tenantId = tenantId,
                groupPermissions = groupPermissions.CopyToTable().AsTableValuedParameter()
            };
            // Each call opens its own connection, and the using block disposes it after the
            // awaited query finishes.
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(async c =>
                {
                    var commandDefinition = new CommandDefinition("[Reports].[SecurityGroupsOverview]", filterParams, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken);
                    return await c.QueryAsync<SecurityGroupOverviewData>(commandDefinition);
                });
            }
        }

        public async Task<IEnumerable<SecurityGroupData>> GetSpecificGroups(int tenantId, List<int> principalIds, CancellationToken cancellationToken)
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await connection.OpenWithRetryAsync(async c =>
                {
                    var param = new
                    {
                        TenantId = tenantId,
                        PrincipalIds = principalIds.Select(x => new FilterIDsType(x)).CopyToTable()
                    };
                    var commandDefinition = new CommandDefinition("[dbo].[GetSpecificGroups]", param, commandType: CommandType.StoredProcedure, cancellationToken: cancellationToken);
                    return await c.QueryAsync<SecurityGroupData>(commandDefinition);
                });
            }
        }

        public async Task ArchiveSecurityGroup(int tenantId, Guid groupObjectId)
        {
            using (var context = new SSMEntities())
            {
                // First throws InvalidOperationException when no group matches both the tenant and
                // the object id, so an unknown group fails rather than being skipped.
                var connectedGroup = context.ConnectedSecurityGroups.First(x => x.TenantID == tenantId && x.GroupObjectID == groupObjectId);
                // Example: State 1 becomes 2, while a group already in State 2, or in any other
                // state, keeps its value.
                connectedGroup.State = connectedGroup.State == 1 ? 2 : connectedGroup.State; // Only set to Archived if active.
                await context.SaveChangesAsync();
            }
        }

        public async Task UnarchiveSecurityGroup(int tenantId, Guid groupObjectId)
        {
            using (var context = new SSMEntities())
            {
                var connectedGroup = context.ConnectedSecurityGroups.First(x => x.TenantID == tenantId && x.GroupObjectID == groupObjectId);
                // Example: State 2 becomes 1, while any other value is left as it is.
                connectedGroup.State = connectedGroup.State == 2 ? 1 : connectedGroup.State; // Only set to Active if archived.
                await context.SaveChangesAsync();
            }
        }
    }
}
