/*
 * Registers one AutoMapper map that copies repository analytics data into the analytics view model
 * by matching property names.
 */
using AutoMapper;
using static MivaVex.SecurityManager.Business.Models.AnalyticsViewModel;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class AnalyticsProfile : Profile
    {
        public AnalyticsProfile()
        {
            CreateMap<Base.RepositoryDataTypes.AnalyticsData, Models.AnalyticsViewModel>();
        }
    }
}
