/*
 * Registers AutoMapper maps for alerts in three layers. Database entries, which hold integer codes
 * and JSON strings, become typed DTOs. Instance DTOs become history DTOs, and DTOs and alert
 * detail data become grid view models. Each layer follows the same chain: a tenant-wide base type
 * with site, SharePoint object and user variants, where each variant pulls in its base map with
 * IncludeBase and then overrides the scope fields. One map turns an edited instance back into an
 * entry, casting enums to integers and serialising its configurations to JSON.
 */
using System;
using AutoMapper;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Alerts.History;
using MivaVex.SecurityManager.Base.Alerts.Instances;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.DTO.Alerts.History;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.Extensions;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Utils;
using MivaVex.SecurityManager.Business.Models.AdditionalDataModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// All setup runs in the constructor, so the maps take effect once a mapper configuration is
    /// built with this profile.
    /// </summary>
    public class AlertProfile : Profile
    {
        public AlertProfile()
        {
            // Maps from stored entries to DTOs, and from a managed instance DTO back to an entry.
            databaseEntryMaps();
            // Maps from instance DTOs to history DTOs, and from base history DTOs to their scoped
            // subtypes.
            dtoToDtoMaps();
            // Maps from DTOs and alert detail data to the grid view models.
            viewModelMaps();
        }

        private void viewModelMaps()
        {
            // Base grid row for a tenant-wide alert policy. Object is the literal "Tenant wide"
            // and ScopeDatabaseId is -1 because no scoped entity exists to point at. Name is the
            // description of the alert type, and ScopeEntityType is derived from the scope enum.
            // The scoped maps below override Object and ScopeDatabaseId.
            CreateMap<AlertInstanceDTO, AlertPolicyOverviewGridViewModel>()
                .ForMember(
                    dest => dest.Name, opt => opt.MapFrom(src => src.Type.GetDescription()))
                .ForMember(
                    dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.Alert))
                .ForMember(
                    dest => dest.DatabaseId, opt => opt.MapFrom(src => src.Id))
                .ForMember(
                    dest => dest.AlertType, opt => opt.MapFrom(src => src.Type))
                .ForMember(
                    dest => dest.AlertScope, opt => opt.MapFrom(src => src.Scope))
                .ForMember(
                    dest => dest.Object, opt => opt.MapFrom(src => "Tenant wide"))
                .ForMember(
                    dest => dest.ScopeEntityType, opt => opt.MapFrom(src => src.Scope.GetEntityType()))
                .ForMember(
                    dest => dest.ScopeDatabaseId, opt => opt.MapFrom(src => -1))
                .ForMember(
                    dest => dest.CreatedOn, opt => opt.MapFrom(src => src.CreatedOnUTC))
                .ForMember(
                    dest => dest.LastTriggered, opt => opt.MapFrom(src => src.LastTriggeredUTC))
                .ForMember(
                    dest => dest.LastModifiedOn, opt => opt.MapFrom(src => src.LastModifiedOnUTC));

            // Keeps every base member but replaces Object with the site name and ScopeDatabaseId
            // with the site id. For example, an alert on site 42 shows ScopeDatabaseId 42 instead
            // of -1.
            CreateMap<SiteAlertInstanceDTO, AlertPolicyOverviewGridViewModel>()
                .IncludeBase<AlertInstanceDTO, AlertPolicyOverviewGridViewModel>()
                .ForMember(
                    dest => dest.ScopeDatabaseId, opt => opt.MapFrom(src => src.SiteId))
                .ForMember(
                    dest => dest.Object, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(
                    dest => dest.SiteId, opt => opt.MapFrom(src => src.SiteId))
                .ForMember(
                    dest => dest.SiteType, opt => opt.MapFrom(src => src.SiteType))
                .ForMember(
                    dest => dest.Site, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(
                    dest => dest.Url, opt => opt.MapFrom(src => src.SiteUrl));

            // Includes the site map, which in turn includes the tenant map, so three layers apply.
            // Object goes from "Tenant wide" to the site name and then to the object name, and Url
            // goes from SiteUrl to SpObjectUrl. Site and SiteId keep the site's values, so the row
            // shows both the object and its parent site.
            CreateMap<SpObjectAlertInstanceDTO, AlertPolicyOverviewGridViewModel>()
                .IncludeBase<SiteAlertInstanceDTO, AlertPolicyOverviewGridViewModel>()
                .ForMember(
                    dest => dest.ScopeDatabaseId, opt => opt.MapFrom(src => src.SpObjectId))
                .ForMember(
                    dest => dest.Object, opt => opt.MapFrom(src => src.SpObjectName))
                .ForMember(
                    dest => dest.Url, opt => opt.MapFrom(src => src.SpObjectUrl))
                .ForMember(
                    dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SPObjectType));

            // User-scoped instances point ScopeDatabaseId at the user id and show the user's
            // display name as Object. The row also carries the principal type and the external,
            // deleted and sign-in flags. The source's IsSignInEnabled lands in SignInEnabled.
            CreateMap<UserAlertInstanceDTO, AlertPolicyOverviewGridViewModel>()
                .IncludeBase<AlertInstanceDTO, AlertPolicyOverviewGridViewModel>()
                .ForMember(
                    dest => dest.ScopeDatabaseId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(
                    dest => dest.Object, opt => opt.MapFrom(src => src.UserDisplayName))
                .ForMember(
                    dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(
                    dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.IsExternalUser))
                .ForMember(
                    dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(
                    dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.IsSignInEnabled));

            // PerformedBy falls back to PerformedByUsername when PerformedByDisplayName is null or
            // empty. A history row with a blank display name therefore shows the username instead.
            // Scope defaults to "Tenant wide" here and is overridden by the scoped history maps
            // below. The *UTC source timestamps map to members without that suffix.
            CreateMap<AlertHistoryDTO, AlertsHistoryGridViewModel>()
                .ForMember(
                    dest => dest.AlertHistoryId, opt => opt.MapFrom(src => src.Id))
                .ForMember(
                    dest => dest.Name, opt => opt.MapFrom(src => src.AlertType.GetDescription()))
                .ForMember(
                    dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.Alert))
                .ForMember(
                    dest => dest.AlertType, opt => opt.MapFrom(src => src.AlertType))
                .ForMember(
                    dest => dest.AlertScope, opt => opt.MapFrom(src => src.AlertScope))
                .ForMember(
                    dest => dest.AlertInstanceId, opt => opt.MapFrom(src => src.AlertInstanceId))
                .ForMember(
                    dest => dest.Scope, opt => opt.MapFrom(src => "Tenant wide"))
                .ForMember(
                    dest => dest.ScopeEntityType, opt => opt.MapFrom(src => src.AlertScope.GetEntityType()))
                .ForMember(
                    dest => dest.PerformedBy,
                    opt => opt.MapFrom(src =>
                        string.IsNullOrEmpty(src.PerformedByDisplayName) ? src.PerformedByUsername : src.PerformedByDisplayName))
                .ForMember(
                    dest => dest.ResolvedBy, opt => opt.MapFrom(src => src.ResolvedByDisplayName))
                .ForMember(
                    dest => dest.PerformedOn, opt => opt.MapFrom(src => src.PerformedOnUTC))
                .ForMember(
                    dest => dest.PerformedById, opt => opt.MapFrom(src => src.PerformedByPrincipalId))
                .ForMember(
                    dest => dest.ResolvedById, opt => opt.MapFrom(src => src.ResolvedByPrincipalId))
                .ForMember(
                    dest => dest.ResolvedOn, opt => opt.MapFrom(src => src.ResolvedOnUTC))
                .ForMember(
                    dest => dest.Status, opt => opt.MapFrom(src => src.Status))
                .ForMember(
                    dest => dest.Comment, opt => opt.MapFrom(src => src.Comment))
                .ForMember(
                    dest => dest.IsEmailSent, opt => opt.MapFrom(src => src.IsEmailSent));

            // Replaces the "Tenant wide" scope text with the site name and sets ScopeDatabaseId to
            // the site id.
            CreateMap<SiteAlertHistoryDTO, AlertsHistoryGridViewModel>()
                .IncludeBase<AlertHistoryDTO, AlertsHistoryGridViewModel>()
                .ForMember(
                    dest => dest.Scope, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(
                    dest => dest.ScopeDatabaseId, opt => opt.MapFrom(src => src.SiteId))
                .ForMember(
                    dest => dest.SiteType, opt => opt.MapFrom(src => src.SiteType));

            // Goes through the site map, so the scope text ends as the object name and
            // ScopeDatabaseId as the object id. SiteType is still inherited from the site layer.
            CreateMap<SpObjectAlertHistoryDTO, AlertsHistoryGridViewModel>()
                .IncludeBase<SiteAlertHistoryDTO, AlertsHistoryGridViewModel>()
                .ForMember(
                    dest => dest.Scope, opt => opt.MapFrom(src => src.SpObjectName))
                .ForMember(
                    dest => dest.ScopeDatabaseId, opt => opt.MapFrom(src => src.SpObjectId))
                .ForMember(
                    dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectType))
                .ForMember(
                    dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateType));

            // Scope becomes the user's display name and ScopeDatabaseId the user id.
            // IsSignInEnabled is renamed to SignInEnabled, as in the instance grid map.
            CreateMap<UserAlertHistoryDTO, AlertsHistoryGridViewModel>()
                .IncludeBase<AlertHistoryDTO, AlertsHistoryGridViewModel>()
                .ForMember(
                    dest => dest.Scope, opt => opt.MapFrom(src => src.UserDisplayName))
                .ForMember(
                    dest => dest.ScopeDatabaseId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(
                    dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(
                    dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.IsSignInEnabled))
                .ForMember(
                    dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.IsExternalUser))
                .ForMember(
                    dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted));

            // Only the resolver fields need explicit mapping because their names differ, display
            // name to ResolvedBy and UTC time to ResolvedOn. Other members rely on name matching.
            CreateMap<AlertHistoryDetailsDTO, AlertHistoryDetailsAdditionalData>()
                .ForMember(
                    dest => dest.ResolvedBy, opt => opt.MapFrom(src => src.ResolvedByDisplayName))
                .ForMember(
                    dest => dest.ResolvedOn, opt => opt.MapFrom(src => src.ResolvedOnUTC));

            // Details text passes through AlertMailUtils.RemoveCustomMarkupForUsernames before it
            // reaches the grid, and PerformedBy is renamed to PerformedByUsername. Each details
            // map below includes this one, directly or through the site details map, so they all
            // inherit both rules.
            CreateMap<AlertDetailsDataBase, AlertHistoryDetailsGridViewModelBase>()
                .ForMember(
                    dest => dest.Details, opt => opt.MapFrom(src => AlertMailUtils.RemoveCustomMarkupForUsernames(src.Details)))
                .ForMember(
                    dest => dest.PerformedByUsername, opt => opt.MapFrom(src => src.PerformedBy));

            // Adds nothing of its own: besides the inherited base rules, only members whose names
            // match are copied.
            CreateMap<UserActivityAlertDetailsData, UserActivityAlertHistoryDetailsGridViewModel>()
                .IncludeBase<AlertDetailsDataBase, AlertHistoryDetailsGridViewModelBase>();

            CreateMap<UserAndRoleAlertDetailsData, UserAndRoleAlertHistoryDetailsGridViewModel>()
                .IncludeBase<AlertDetailsDataBase, AlertHistoryDetailsGridViewModelBase>();

            // Has no explicit members of its own and serves as the included base for the
            // SharePoint object and list details maps.
            CreateMap<SiteAlertDetailsData, SiteAlertHistoryDetailsGridViewModel>()
                .IncludeBase<AlertDetailsDataBase, AlertHistoryDetailsGridViewModelBase>()
                ;

            // Object details rename SpObjectName and SpObjectFullUrl to the grid's ObjectName and
            // ObjectFullUrl. They also carry the site-level and base details rules through the
            // site map.
            CreateMap<SpObjectAlertDetailsData, SpObjectAlertHistoryDetailsGridViewModel>()
                .IncludeBase<SiteAlertDetailsData, SiteAlertHistoryDetailsGridViewModel>()
                .ForMember(
                    dest => dest.ObjectName, opt => opt.MapFrom(src => src.SpObjectName))
                .ForMember(
                    dest => dest.ObjectFullUrl, opt => opt.MapFrom(src => src.SpObjectFullUrl));

            // List details map ListUrl onto ListFullUrl, on top of the site and base details
            // rules.
            CreateMap<SharePointListAlertDetailsData, SharePoinListAlertHistoryDetailsGridViewModel>()
                .IncludeBase<SiteAlertDetailsData, SiteAlertHistoryDetailsGridViewModel>()
                .ForMember(
                    dest => dest.ListName, opt => opt.MapFrom(src => src.ListName))
                .ForMember(
                    dest => dest.ListFullUrl, opt => opt.MapFrom(src => src.ListUrl));

            // Uses only the base details rules and name matching.
            CreateMap<GroupAndTeamAlertDetailsData, GroupAndTeamAlertHistoryDetailsGridViewModel>()
                .IncludeBase<AlertDetailsDataBase, AlertHistoryDetailsGridViewModelBase>();

            // Like the group map, only the base details rules and name matching apply.
            CreateMap<TeamAlertDetailsData, TeamAlertHistoryDetailsGridViewModel>()
                .IncludeBase<AlertDetailsDataBase, AlertHistoryDetailsGridViewModelBase>()
                ;
        }
        
        /// <summary>
        /// Instance-to-history maps copy the scope description of an alert instance into a history
        /// DTO of the matching scope.
        /// </summary>
        private void dtoToDtoMaps()
        {
            // Convention only: members with matching names are copied from a base history DTO into
            // the scoped subtype. Extra subtype members with no counterpart are not set by this
            // map.
            CreateMap<AlertHistoryDTO, SiteAlertHistoryDTO>();

            CreateMap<AlertHistoryDTO, SpObjectAlertHistoryDTO>();

            CreateMap<AlertHistoryDTO, UserAlertHistoryDTO>();

            // Every destination member is ignored, so this map copies nothing from a tenant-wide
            // instance by itself. The scoped maps below include it and name the scope members they
            // do copy.
            CreateMap<AlertInstanceDTO, AlertHistoryDTO>()
                .ForAllMembers(opt => opt.Ignore());

            // Copies only the three site members listed, on top of the all-ignoring base.
            CreateMap<SiteAlertInstanceDTO, SiteAlertHistoryDTO>()
                .IncludeBase<AlertInstanceDTO, AlertHistoryDTO>()
                .ForMember(
                    dest => dest.SiteId, opt => opt.MapFrom(src => src.SiteId))
                .ForMember(
                    dest => dest.SiteName, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(
                    dest => dest.SiteType, opt => opt.MapFrom(src => src.SiteType));

            // Through the site map it also receives SiteId, SiteName and SiteType. SPObjectType is
            // renamed to SharePointObjectType on the history side.
            CreateMap<SpObjectAlertInstanceDTO, SpObjectAlertHistoryDTO>()
                .IncludeBase<SiteAlertInstanceDTO, SiteAlertHistoryDTO>()
                .ForMember(
                    dest => dest.SpObjectId, opt => opt.MapFrom(src => src.SpObjectId))
                .ForMember(
                    dest => dest.SpObjectName, opt => opt.MapFrom(src => src.SpObjectName))
                .ForMember(
                    dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SPObjectType))
                .ForMember(
                    dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateType));

            // Copies the user identity and the principal, external, sign-in and deleted flags, on
            // top of the all-ignoring base.
            CreateMap<UserAlertInstanceDTO, UserAlertHistoryDTO>()
                .IncludeBase<AlertInstanceDTO, AlertHistoryDTO>()
                .ForMember(
                    dest => dest.UserId, opt => opt.MapFrom(src => src.UserId))
                .ForMember(
                    dest => dest.UserDisplayName, opt => opt.MapFrom(src => src.UserDisplayName))
                .ForMember(
                    dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(
                    dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.IsExternalUser))
                .ForMember(
                    dest => dest.IsSignInEnabled, opt => opt.MapFrom(src => src.IsSignInEnabled))
                .ForMember(
                    dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted));
        }

        /// <summary>
        /// Entries store enums as integers and configurations as JSON text. These maps restore the
        /// typed forms for the DTOs.
        /// </summary>
        private void databaseEntryMaps()
        {
            // The integer columns are cast straight to enums. A C# enum cast does not check the
            // value, so an unknown stored code passes through as an undefined enum value. Both
            // configuration columns are parsed with their class's GetConfigurationFromJson.
            CreateMap<AlertInstanceEntry, AlertInstanceDTO>()
                .ForMember(
                    dest => dest.Type, opt => opt.MapFrom(src => (AlertTypeEnum)src.Type))
                .ForMember(
                    dest => dest.Scope, opt => opt.MapFrom(src => (AlertScopeEnum)src.Scope))
                .ForMember(
                    dest => dest.AlertMailingUserTypeFlag, opt => opt.MapFrom(src => (AlertMailingUserTypeEnum)src.AlertMailingUserTypeFlag))
                .ForMember(
                    dest => dest.AdditionalConfiguration, opt => opt.MapFrom(src => AlertAdditionalConfiguration.GetConfigurationFromJson(src.AdditionalConfigurationJson)))
                .ForMember(
                    dest => dest.MailThrottleConfiguration, opt => opt.MapFrom(src => AlertMailThrottleConfiguration.GetConfigurationFromJson(src.MailThrottleConfigurationJson)));

            // A null SiteType column becomes SiteTypeEnum.Unknown rather than failing the cast.
            // Any non-null code is cast unchecked.
            CreateMap<SiteAlertInstanceEntry, SiteAlertInstanceDTO>()
                .IncludeBase<AlertInstanceEntry, AlertInstanceDTO>()
                .ForMember(
                    dest => dest.SiteType, 
                    opt => opt.MapFrom(src => src.SiteType != null ? (SiteTypeEnum)src.SiteType : SiteTypeEnum.Unknown));

            // ListTemplateTypeID is cast to a nullable enum, so a null column stays null.
            // SPObjectTypeID is cast directly to the object type enum.
            CreateMap<SpObjectAlertInstanceEntry, SpObjectAlertInstanceDTO>()
                .IncludeBase<SiteAlertInstanceEntry, SiteAlertInstanceDTO>()
                .ForMember(
                    dest => dest.SPObjectType, opt => opt.MapFrom(src => (SharePointObjectTypeEnum)src.SPObjectTypeID))
                .ForMember(
                    dest => dest.ListTemplateType, opt => opt.MapFrom(src =>
                        (SharePointListTemplateTypeEnum?)src.ListTemplateTypeID));

            // Only PrincipalTypeID needs an explicit cast. The other user members rely on name
            // matching plus the included base rules.
            CreateMap<UserAlertInstanceEntry, UserAlertInstanceDTO>()
                .IncludeBase<AlertInstanceEntry, AlertInstanceDTO>()
                .ForMember(
                    dest => dest.PrincipalType, opt => opt.MapFrom(src => (PrincipalTypeEnum)src.PrincipalTypeID));

            // Reverse of the entry-to-DTO maps: enums are cast back to integers, and
            // configurations go through BaseAlertConfiguration<T>.ConvertConfigurationToJson.
            // IsGlobalScope is computed from the scope enum by its IsGlobalScope extension, not
            // taken from a source field.
            CreateMap<ManageAlertInstanceDTO, NewOrUpdatedAlertInstanceEntry>()
                .ForMember(
                    dest => dest.Type, opt => opt.MapFrom(src => (int)src.Type))
                .ForMember(
                    dest => dest.Scope, opt => opt.MapFrom(src => (int)src.Scope))
                .ForMember(
                    dest => dest.AlertMailingUserTypeFlag, opt => opt.MapFrom(src => (int)src.AlertMailingUserTypeFlag))
                .ForMember(
                    dest => dest.IsGlobalScope, opt => opt.MapFrom(src => src.Scope.IsGlobalScope()))
                .ForMember(
                    dest => dest.AdditionalConfigurationJson, 
                    opt => opt.MapFrom(src => BaseAlertConfiguration<AlertAdditionalConfiguration>.ConvertConfigurationToJson(src.AdditionalConfiguration)))
                .ForMember(
                    dest => dest.MailThrottleConfigurationJson,
                    opt => opt.MapFrom(src =>
                        BaseAlertConfiguration<AlertMailThrottleConfiguration>.ConvertConfigurationToJson(src.MailThrottleConfiguration)));

            // Type, scope and status codes are cast to their enums. All other history members are
            // copied by name.
            CreateMap<AlertHistoryEntry, AlertHistoryDTO>()
                .ForMember(
                    dest => dest.AlertType, opt => opt.MapFrom(src => (AlertTypeEnum)src.AlertType))
                .ForMember(
                    dest => dest.AlertScope, opt => opt.MapFrom(src => (AlertScopeEnum)src.AlertScope))
                .ForMember(
                    dest => dest.Status, opt => opt.MapFrom(src => (AlertStatusEnum)src.Status));

            // Purely convention-based, so only same-named members reach the notification DTO.
            CreateMap<ActiveAlertEntry, AlertNotificationDTO>();

            // Purely convention-based. The resolver fields of this DTO are renamed later by the
            // additional-data map.
            CreateMap<AlertHistoryDetailsEntry, AlertHistoryDetailsDTO>();
        }
    }
}
