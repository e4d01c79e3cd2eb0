/*
 * Configures AutoMapper conversions for user action logs. Data-layer log entities become
 * UserActionLogDto, and that DTO and the permissions-review DTO map onto several overview view
 * models that share one base map. The Scope value is worked out from whether the log has a linked
 * permissions review action.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Actions;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class ActionProfile : Profile
    {
        public ActionProfile()
        {
            // Principal id and name are flattened from the related Principal. State and Type are
            // cast to their enums. Scope comes from resolveScope rather than a source member.
            CreateMap<DataLayer.UserActionLogs, UserActionLogDto>()
                .ForMember(dest => dest.PrincipalId, opt => opt.MapFrom(src => src.Principal.PrincipalID))
                .ForMember(dest => dest.PrincipalName, opt => opt.MapFrom(src => src.Principal.DisplayName))
                .ForMember(dest => dest.State, opt => opt.MapFrom(src => (Base.Enums.ProgressActionStateEnum)src.State))
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => (Base.Enums.ProgressJobTypeEnum)src.Type))
                .ForMember(dest => dest.Scope, opt => opt.MapFrom(src => resolveScope(src)));

            // Only these members are renamed; every other member maps by matching name.
            CreateMap<UserActionLogDto, ActionOverviewViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.TenantDatabaseId, opt => opt.MapFrom(src => src.TenantId))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsPrincipalDeleted))
                .ForMember(dest => dest.Scope, opt => opt.MapFrom(src => src.Scope))
                ;

            // IncludeBase reuses the renames from the base map, so DatabaseId, TenantDatabaseId,
            // IsDeleted and Scope fill without being repeated.
            CreateMap<UserActionLogDto, PermissionsReviewGovernanceActionOverviewViewModel>()
                .IncludeBase<UserActionLogDto, ActionOverviewViewModel>();

            CreateMap<UserActionLogDto, PermissionsReviewActionOverviewViewModel>()
                .IncludeBase<UserActionLogDto, ActionOverviewViewModel>();


            // No renames apply here, so only same-named members are copied.
            CreateMap<UserActionLogDto, ActionDetailsViewModel>();

            // The permissions-review DTO reuses the UserActionLogDto base renames for each target.
            CreateMap<PermissionsReviewUserActionLogDto, ActionOverviewViewModel>()
                .IncludeBase<UserActionLogDto, ActionOverviewViewModel>();

            CreateMap<PermissionsReviewUserActionLogDto, PermissionsReviewGovernanceActionOverviewViewModel>()
                .IncludeBase<UserActionLogDto, ActionOverviewViewModel>();

            CreateMap<PermissionsReviewUserActionLogDto, PermissionsReviewActionOverviewViewModel>()
                .IncludeBase<UserActionLogDto, ActionOverviewViewModel>();

            // UserActionLogId is renamed to ActionLogId; other members map by name.
            CreateMap<DataLayer.UserActionLogDetails, Base.RepositoryDataTypes.UserActionDetail>()
                .ForMember(dest => dest.ActionLogId, opt => opt.MapFrom(src => src.UserActionLogId));
        }
        

        /// <summary>
        /// A log with a PermissionsReviewAction yields Governance. Any other log yields null, so
        /// Scope stays unset rather than taking a default enum value.
        /// </summary>
        Base.Enums.UserActionScopeEnum? resolveScope(UserActionLogs actionLog)
        {
            if (actionLog.PermissionsReviewAction != null)
                return Base.Enums.UserActionScopeEnum.Governance;

            return null;
        }
    }
}
