/*
 * Reads and writes global option values keyed by OptionID through a fresh SSMEntities context per
 * call. Reads return the raw value or DTOs projected by the injected mapper, and the update
 * inserts the row when it is missing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.DataLayer;
using AutoMapper;
using Option = MivaVex.SecurityManager.DataLayer.Option;
using OptionDTO = MivaVex.SecurityManager.Base.DTO.OptionDTO;
using AutoMapper.QueryableExtensions;
using System.Data.Entity;
using System.Linq;

namespace MivaVex.SecurityManager.Repository
{
    public class GlobalOptionsRepository : IGlobalOptionsRepository
    {
        private readonly IMapper _mapper;

        public GlobalOptionsRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        public async Task<string> GetOptionValue(int optionID)
        {
            using (var entities = new SSMEntities())
            {
                var value = await entities.Options.FirstOrDefaultAsync(x => x.OptionID == optionID);
                // An unknown optionID yields null rather than an exception.
                return value?.OptionValue;
            }
        }

        public async Task<IEnumerable<OptionDTO>> GetAllOptionValues()
        {
            using (var entities = new SSMEntities())
            {
                // ProjectTo builds the DTO mapping into the query, so only the mapped columns are
                // selected.
                return await entities.Options.ProjectTo<OptionDTO>(_mapper.ConfigurationProvider).ToListAsync();
            }
        }

        public async Task UpdateOptionValue(int optionID, string optionValue)
        {
            using (var entities = new SSMEntities())
            {
                // Upsert: an existing row is updated in place, and otherwise a new tracked Option
                // is added with this ID. SaveChanges then writes either case.
                var option = entities.Options.FirstOrDefault(x => x.OptionID == optionID);
                if(option == null)
                {
                    option = new Option();
                    entities.Options.Add(option);
                    option.OptionID = optionID;
                }

                // A null value is stored as an empty string, so reads of an updated option never
                // return null for that reason.
                option.OptionValue = optionValue ?? string.Empty;

                await entities.SaveChangesAsync();
            }
        }
    }
}
