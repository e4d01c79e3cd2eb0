/*
 * Declares the contract for security groups in one tenant: an overview read filtered by the
 * caller's group permissions, a lookup by principal ids, and archive and unarchive calls.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface ISecurityGroupsRepository
    {
        Task<IEnumerable<SecurityGroupOverviewData>> GetSecurityGroupsOverviewData(int tenantId, PointUserGroupPermissions groupPermissions, CancellationToken cancellationToken);
        /// <summary>
        /// Gets specific Security groups in a Tenant.
        /// </summary>
        Task<IEnumerable<SecurityGroupData>> GetSpecificGroups(int tenantId, List<int> principalIds, CancellationToken cancellationToken = default);

        /// <summary>
        /// Archive and unarchive name the group by its Guid object id, not by the int principal ids
        /// that GetSpecificGroups takes.
        /// </summary>
        Task ArchiveSecurityGroup(int tenantId, System.Guid groupObjectId );
        Task UnarchiveSecurityGroup(int tenantId, System.Guid groupObjectId );
    }
}
