/*
 * Shapes license utilization entries from the repository into rows for the licenses overview grid.
 * Most columns are copied straight across or renamed. The price per user is derived from two
 * source prices. Only this one direction is mapped, from entry to grid model.
 */
using AutoMapper;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Licenses;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// This is the profile for the LicenseUtilizationEntry class
    /// </summary>
    public class LicensesProfile : Profile
    {
        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public LicensesProfile()
        {
            // LicenseName becomes Name and CapabilityStatus becomes LicenseStatus, while the
            // counts pass unchanged. PricePerUser comes from
            // MicrosoftLicenseUtilities.GetPricePerUser, given both LicensePrice and
            // CustomLicensePrice, so the rule for choosing between them lives in that method.
            this.CreateMap<LicenseUtilizationEntry, LicensesOverviewGridViewModel>()
                .ForMember(dest => dest.ID, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.LicenseName))
                .ForMember(dest => dest.SkuPartNumber, opt => opt.MapFrom(src => src.SkuPartNumber))
                .ForMember(dest => dest.LicenseStatus, opt => opt.MapFrom(src => src.CapabilityStatus))
                .ForMember(dest => dest.SkuID, opt => opt.MapFrom(src => src.SkuID))
                .ForMember(dest => dest.PricePerUser, opt => opt.MapFrom(src => MicrosoftLicenseUtilities.GetPricePerUser(src.LicensePrice, src.CustomLicensePrice)))
                .ForMember(dest => dest.TotalLicenses, opt => opt.MapFrom(src => src.TotalLicenses))
                .ForMember(dest => dest.AssignedLicenses, opt => opt.MapFrom(src => src.AssignedLicenses))
                .ForMember(dest => dest.InactiveLicenses, opt => opt.MapFrom(src => src.InactiveLicenses));

        }
        #endregion
    }
}
