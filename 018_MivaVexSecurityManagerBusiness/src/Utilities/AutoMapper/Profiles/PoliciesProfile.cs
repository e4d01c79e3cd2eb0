/*
 * Registers AutoMapper maps that turn stored policy, violation, enforcement task, group membership
 * and workflow records into DTOs, option objects and grid view models. Every rule is declared in
 * the constructor, and the profile keeps no state beyond what the base Profile records. Derived
 * maps reuse a base map's member rules through IncludeBase. Base maps send objects to the map for
 * their runtime subclass through Include. Policy options reach the DTOs by being rebuilt from
 * stored JSON strings with PolicyOptions.GetOptionsFromJson.
 */
using System;
using System.Linq;

using AutoMapper;

using MivaVex.SecurityManager.Base.DTO.Policies;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Tasks.PolicyEnforcement;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
	/// <summary>
	/// Has no fields or other members; the constructor only records mapping rules on the base
	/// Profile.
	/// </summary>
	public class PoliciesProfile : Profile
	{
		/// <summary>
		/// Each CreateMap call records a rule and maps nothing itself; any destination member not
		/// named in a ForMember is filled by AutoMapper's matching of property names.
		/// </summary>
		public PoliciesProfile()
		{
			// The violation keeps its own options as JSON, read back here (null when none are
			// stored); Principal may be absent, so it is checked and the display name is null then.
			CreateMap<PolicyViolation, PolicyViolationInfo>()
				.ForMember(
					dest => dest.PolicyOptions,
					opt => opt.MapFrom(src => PolicyOptions.GetOptionsFromJson<PolicyOptions>(src.PolicyOptionsJson)))
				.ForMember(dest => dest.CompletedByDisplayName,
					opt => opt.MapFrom(src => src.Principal != null ? src.Principal.DisplayName : null));

			// Has no member rules, so each log field is copied from the source property with the
			// same name.
			CreateMap<NewPolicyViolationActionLogInfo, PolicyViolationLog>();

			// PolicyName is the policy name in the resource's options JSON.
			CreateMap<PolicyViolationResourceInfo, PolicyViolationDetailsGridViewModel>()
				.ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.ResourceName))
				.ForMember(dest => dest.PolicyName, opt => opt.MapFrom(src => PolicyOptions.GetOptionsFromJson<PolicyOptions>(src.PolicyOptions).PolicyName))
				.ForMember(dest => dest.RelativeUrl, opt => opt.MapFrom(src => UrlUtilities.GetRelativeUrl(src.URL)))
				.ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

			// IncludeBase gives the history row every rule of the details map above, so Name,
			// PolicyName, RelativeUrl and SignInEnabled are filled the same way; editing that map
			// changes both grids.
			CreateMap<PolicyViolationResourceInfo, PolicyViolationHistoryDetailsGridViewModel>().IncludeBase<PolicyViolationResourceInfo, PolicyViolationDetailsGridViewModel>();

			#region PolicyEnforcementTasks
			// The task record names its members TaskId, RequestedOn and CompletedOn; these are
			// renamed to the DTO's Id, RequestedDate and CompletedDate, and all other members
			// match by name.
			CreateMap<PolicyViolationTaskInfo, PolicyEnforcementTaskDTO>()
				.ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.TaskId))
				.ForMember(dest => dest.RequestedDate, opt => opt.MapFrom(src => src.RequestedOn))
				.ForMember(dest => dest.CompletedDate, opt => opt.MapFrom(src => src.CompletedOn));

            // Each typed enforcement task DTO takes the three renames from the base task map
            // through IncludeBase, so changing that map changes all three DTOs.
            CreateMap<PolicyViolationTaskInfo, MinMaxOwnersPolicyEnforcementTaskDTO>()
                .IncludeBase<PolicyViolationTaskInfo, PolicyEnforcementTaskDTO>();

            CreateMap<PolicyViolationTaskInfo, OrphanedGroupsPolicyEnforcementTaskDTO>()
                .IncludeBase<PolicyViolationTaskInfo, PolicyEnforcementTaskDTO>();

            CreateMap<PolicyViolationTaskInfo, ExternalUserExpirationPolicyEnforcementTaskDTO>()
                .IncludeBase<PolicyViolationTaskInfo, PolicyEnforcementTaskDTO>();
            #endregion // PolicyEnforcementTasks

            #region AppliedPoliciesGridViewModel
            // AppliedToCount is the number of site ids on the policy; for example, a policy with
            // three entries in SiteIds shows 3.
            CreateMap<PolicyInfo, AppliedPoliciesGridViewModel>()
				.ForMember(dest => dest.AppliedToCount, opt => opt.MapFrom(src => src.SiteIds.Count))
				.ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.Id))
				.ForMember(dest => dest.PolicyType, opt => opt.MapFrom(src => src.Type))
				.ForMember(dest => dest.Enabled, opt => opt.MapFrom(src => src.IsEnabled));
            #endregion //AppliedPoliciesGridViewModel

            #region PolicyInfo
            // Options are read from the policy's options JSON; a policy with none stored keeps
            // Options null.
            CreateMap<Policy, PolicyInfo>()
				.ForMember(
					dest => dest.Options,
					opt => opt.MapFrom(src => PolicyOptions.GetOptionsFromJson<PolicyOptions>(src.OptionsJson)));

			CreateMap<PolicyInfo, AppliedPoliciesGridViewModel>()
				.ForMember(dest => dest.AppliedToCount, opt => opt.MapFrom(src => src.SiteIds.Count))
				.ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.Id))
				.ForMember(dest => dest.PolicyType, opt => opt.MapFrom(src => src.Type))
				.ForMember(dest => dest.Enabled, opt => opt.MapFrom(src => src.IsEnabled));
            #endregion // PolicyInfo

            #region Policy Options
            // ReverseMap adds the options-to-DTO direction, so options can be turned into DTOs and
            // DTOs back into options.
            CreateMap<GroupOwnersPolicyOptionsDTO, GroupOwnersPolicyOptions>().ReverseMap();
            CreateMap<OrphanedResourcesPolicyOptionsDTO, OrphanedGroupsAndTeamsPolicyOptions>().ReverseMap();
            CreateMap<ExternalUsersExpirationPolicyOptionsDTO, ExternalUsersExpirationPolicyOptions>().ReverseMap();
            // Include makes a DTO typed as PolicyOptionsDTO map to the options class paired with
            // its runtime type. For example, a GroupOwnersPolicyOptionsDTO becomes a
            // GroupOwnersPolicyOptions and not a plain PolicyOptions, so its subclass members are
            // kept.
            CreateMap<PolicyOptionsDTO, PolicyOptions>()
                .Include<GroupOwnersPolicyOptionsDTO, GroupOwnersPolicyOptions>()
                .Include<OrphanedResourcesPolicyOptionsDTO, OrphanedGroupsAndTeamsPolicyOptions>()
                .Include<ExternalUsersExpirationPolicyOptionsDTO, ExternalUsersExpirationPolicyOptions>()
                .ReverseMap();

            // Same-type maps let one options object be copied into a new or existing instance of
            // its own class.
            CreateMap<GroupOwnersPolicyOptions, GroupOwnersPolicyOptions>();
            CreateMap<ExternalUsersExpirationPolicyOptions, ExternalUsersExpirationPolicyOptions>();
            CreateMap<OrphanedGroupsAndTeamsPolicyOptions, OrphanedGroupsAndTeamsPolicyOptions>();
            // Because of these Include calls, a copy requested as PolicyOptions uses the map for
            // the object's runtime subclass, which keeps the members only that subclass has.
            CreateMap<PolicyOptions, PolicyOptions>()
                .Include<GroupOwnersPolicyOptions, GroupOwnersPolicyOptions>()
                .Include<ExternalUsersExpirationPolicyOptions, ExternalUsersExpirationPolicyOptions>()
                .Include<OrphanedGroupsAndTeamsPolicyOptions, OrphanedGroupsAndTeamsPolicyOptions>();
            #endregion // Policy Options

            #region AppliedPermissionsReviewPolicyGridViewModel
            // Renames the DTO's Id and IsEnabled to the grid's DatabaseId and Enabled; other
            // members match by name.
            CreateMap<PermissionsReviewPoliciesDTO, AppliedPermissionsReviewPolicyGridViewModel>()
				.ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.Id))
				.ForMember(dest => dest.Enabled, opt => opt.MapFrom(src => src.IsEnabled));
			#endregion // AppliedPermissionsReviewPolicyGridViewModel

			#region AppliedAutomatedWorkflowPolicyGridViewModel
			// The source pairs the stored policy with the number of sites it is applied to.
			CreateMap<ValueTuple<TenantPolicyInfo, int>, AppliedAutomatedWorkflowPolicyGridViewModel>()
				.ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.Item1.Id))
				.ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Item1.Name))
				.ForMember(dest => dest.PolicyType, opt => opt.MapFrom(src => src.Item1.Type))
				.ForMember(dest => dest.Enabled, opt => opt.MapFrom(src => src.Item1.IsEnabled))
				.ForMember(dest => dest.AppliedToCount, opt => opt.MapFrom(src => src.Item2));
			#endregion // AppliedAutomatedWorkflowPolicyGridViewModel

			#region GroupOwnersGridViewModels

			// Every row gets the same EntityType and PrincipalType constants. A missing IsDeleted
			// counts as not deleted, and a missing AccountEnabled counts as sign-in enabled: null
			// gives true, while a stored false stays false.
			CreateMap<UnifiedGroupMembershipInfo, GroupOwnersBasePolicyGridViewModel>()
				.ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalId))
				.ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
				.ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.Collaboration))
				.ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => PrincipalTypeEnum.Group))
				.ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted.GetValueOrDefault(false)))
				.ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled.GetValueOrDefault(true)))
				.ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.IsExternalUser));

			// Rows of the maximum-owners grid are flagged as owners; the base rules come through
			// IncludeBase.
			CreateMap<UnifiedGroupMembershipInfo, MaxGroupOwnersPolicyGridViewModel>().IncludeBase<UnifiedGroupMembershipInfo, GroupOwnersBasePolicyGridViewModel>()
				.ForMember(dest => dest.IsOwner, opt => opt.MapFrom(src => true));

			// Rows of the minimum-owners grid are flagged as not owners, whatever role the
			// membership record holds.
			CreateMap<UnifiedGroupMembershipInfo, MinGroupOwnersPolicyGridViewModel>().IncludeBase<UnifiedGroupMembershipInfo, GroupOwnersBasePolicyGridViewModel>()
				.ForMember(dest => dest.IsOwner, opt => opt.MapFrom(src => false));


			// Voting rows always start with IsSuggested false; they share the base membership
			// rules.
			CreateMap<UnifiedGroupMembershipInfo, OrphanedGroupsAndTeamsPolicyVotingGridViewModel>().IncludeBase<UnifiedGroupMembershipInfo, GroupOwnersBasePolicyGridViewModel>()
				.ForMember(dest => dest.IsSuggested, opt => opt.MapFrom(src => false));

			#endregion // GroupOwnersGridViewModels

			#region Automated Workflow Settings
			// Maps both ways between the stored workflow option and its settings DTO by matching
			// property names.
			CreateMap<AutomatedWorkflowOption, AutomatedWorkflowSettingsDTO>().ReverseMap();
            #endregion // Automated Workflow Settings
        }
    }
}
