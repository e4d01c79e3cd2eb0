/*
 * Reads and writes per-tenant option values stored as strings, keyed by an option ID and a tenant
 * ID. Each method opens and disposes its own SSMEntities context, so no tracked entities carry
 * over between calls. The injected AutoMapper configuration is used only to project rows into
 * TenantOptionDTO.
 */
namespace MivaVex.SecurityManager.Repository
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using AutoMapper;
    using AutoMapper.QueryableExtensions;

    using MivaVex.SecurityManager.Base.DTO;
    using MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using MivaVex.SecurityManager.DataLayer;

    public class TenantOptionsRepository : ITenantOptionsRepository
    {
        private readonly IMapper _mapper;

        public TenantOptionsRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        public async Task<string> GetTenantOptionValue(int tenantOptionID, int tenantID)
        {
            using (var entities = new SSMEntities())
            {
                // Yields null rather than throwing when the tenant has no row for this option.
                return (await entities.TenantOptions.FirstOrDefaultAsync(x => x.OptionID == tenantOptionID && x.TenantID == tenantID))?.OptionValue;
            }
        }

        public async Task<IEnumerable<TenantOptionDTO>> GetAllTenantOptionValues()
        {
            using (var entities = new SSMEntities())
            {
                // Options of tenants marked for deletion are left out. ProjectTo builds the
                // mapping into the SQL select, and ToListAsync runs the query before the context
                // is disposed.
                return await entities.TenantOptions.Where(x => x.Tenant.MarkedForDeletion == false).ProjectTo<TenantOptionDTO>(_mapper.ConfigurationProvider).ToListAsync();
            }
        }

        public async Task UpdateTenantOptionValue(int tenantOptionID, int tenantID, string optionValue)
        {
            using (var entities = new SSMEntities())
            {
                var tenantOption = entities.TenantOptions.FirstOrDefault(x => x.OptionID == tenantOptionID && x.TenantID == tenantID);

                // Works as an upsert: a missing option/tenant pair gets a new row, which
                // SaveChangesAsync then inserts.
                if (tenantOption == null)
                {
                    tenantOption = new TenantOption();
                    entities.TenantOptions.Add(tenantOption);
                    tenantOption.OptionID = tenantOptionID;
                    tenantOption.TenantID = tenantID;
                }

                // A null value is stored as an empty string.
                tenantOption.OptionValue = optionValue ?? string.Empty;

                await entities.SaveChangesAsync();
            }
        }
    }
}
