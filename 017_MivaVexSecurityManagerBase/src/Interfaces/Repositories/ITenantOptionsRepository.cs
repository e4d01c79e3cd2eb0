/*
 * Declares reads and writes of per-tenant option values, held as strings and addressed by an
 * option id and a tenant id, plus a read of all values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface ITenantOptionsRepository
    {
        Task<string> GetTenantOptionValue(int tenantOptionID, int tenantID);

        Task<IEnumerable<TenantOptionDTO>> GetAllTenantOptionValues();

        Task UpdateTenantOptionValue(int tenantOptionID, int tenantID, string optionValue);
    }
}
