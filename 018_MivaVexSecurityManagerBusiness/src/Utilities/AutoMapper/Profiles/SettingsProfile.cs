/*
 * Registers three maps built on name matching alone, with no per-member configuration.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class SettingsProfile : Profile
    {
        public SettingsProfile()
        {
            // ReverseMap also creates the IndexStatsDto to IndexStat direction; the other two maps
            // run one way only.
            CreateMap<DataLayer.IndexStat, IndexStatsDto>().ReverseMap();

            CreateMap<LicenseDataDTO, ExtendedLicenseDataDTO>();

            CreateMap<DataLayer.PointRole, MivaVexPointRole>();
        }
    }
}
