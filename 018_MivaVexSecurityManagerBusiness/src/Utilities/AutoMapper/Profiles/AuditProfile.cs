/*
 * Registers two-way AutoMapper maps: audit repository data to and from its grid view model, and
 * Cosmos audit log entries to and from their Cosmos DTO.
 */
using AutoMapper;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class AuditProfile : Profile
    {
        public AuditProfile()
        {
            CreateMap<Base.RepositoryDataTypes.AuditData, Models.GridViewModels.AuditOverviewGridViewModel>()
                .ReverseMap();

            CreateMap<Base.RepositoryDataTypes.Audit.Cosmos.CosmosAuditLogEntry, Base.RepositoryDataTypes.Audit.Cosmos.AuditLogEntryDCosmosDbDto>().ReverseMap();
        }
    }
}
