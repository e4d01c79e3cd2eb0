/*
 * Builds ClientObjectIdentity objects from database ids, either one at a time or as a batch for a
 * single tenant.
 */
using MivaVex.SecurityManager.Base.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IObjectIdentityService
    {
        Task<ClientObjectIdentity> CreateClientObjectIdentity(int databaseId);
        Task<IEnumerable<ClientObjectIdentity>> CreateClientObjectIdentities(List<int> databaseIds, int tenantId);
    }
}
