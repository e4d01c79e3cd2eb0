using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Principal;
using System;
using System.Collections.Generic;
using TypeScriptGenerationAttribute = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.SPO.PeoplePicker
{
    public interface IPeoplePicker
    {
        /// <summary>
        /// The max number of search results that are returned from ClientPeoplePickerSearch 
        /// </summary>
        int MaxResultCount { get; }
        /// <summary>
        /// Search both users and groups using specific search scopes.
        /// In tenant environments, when searching with PeoplePickerQueryScopes.UnifiedGroup or
        /// PeoplePickerQueryScopes.All (both include Unified Group search), the external users
        /// might be included in search result. Make sure to filter them by Property key: ExternalUser.
        /// </summary>
        /// <param name="searchTerm">Can be lists of display names or login names delimited by semicolons.</param>
        /// <param name="searchScope">Returns only specific entity types.</param>
        /// <returns>PeoplePickerPrincipalDTO object that represent user principal from Directory Service.</returns>
        List<PeoplePickerPrincipalDTO> Search(string searchTerm, SearchScopeEnum searchScope = SearchScopeEnum.All);

        /// <summary>
        /// Search user principals by GUIDs
        /// </summary>
        /// <param name="guids">List of GUIDs to search by</param>
        /// <param name="searchScope">Returns only specific entity types.</param>
        /// <returns>List of users retrieved from given list of GUIDS.</returns>
        List<PeoplePickerPrincipalDTO> SearchUsersByGuids(List<string> guids, SearchScopeEnum searchScope = SearchScopeEnum.All);
    }

    /// <summary>
    /// Flags enum, so combined values are unions of bits; None is 0.
    /// </summary>
    [Flags]
    [TypeScriptGenerationAttribute.TypeScript]
    public enum SearchScopeEnum
    {
        None = 0,
        InternalUsers = 1,
        UnifiedGroups = 2,
        RegularSecurityGroups = 4,
        DistributionGroups = 8,
        MailEnabledGroups = 16,
        SharepointGroups = 32,
        AdminRoles = 64,
        ExternalUsers = 128,
        /// <summary>
        /// 4|8|16 = 28.
        /// </summary>
        AllSecurityGroups = RegularSecurityGroups
                                | DistributionGroups
                                | MailEnabledGroups,
        /// <summary>
        /// 2|28 = 30.
        /// </summary>
        AllGroups = UnifiedGroups | AllSecurityGroups,
        /// <summary>
        /// 1|128 = 129.
        /// </summary>
        AllUsers = InternalUsers | ExternalUsers,
        AllUsersAndRegularSecurityGroups = AllUsers | RegularSecurityGroups,
        /// <summary>
        /// Leaves out DistributionGroups (8): 1|2|4|16|128 = 151.
        /// </summary>
        AllSecurityEnabled = InternalUsers
                        | UnifiedGroups
                        | RegularSecurityGroups
                        | MailEnabledGroups
                        | ExternalUsers,
        /// <summary>
        /// Leaves out RegularSecurityGroups (4): 1|2|8|16|128 = 155.
        /// </summary>
        AllMailEnabled = InternalUsers | UnifiedGroups | DistributionGroups | MailEnabledGroups | ExternalUsers,
        /// <summary>
        /// 1|30|32|64 = 127, every bit except ExternalUsers.
        /// </summary>
        AllInternal = InternalUsers | AllGroups | SharepointGroups | AdminRoles,
        /// <summary>
        /// 127|128 = 255, all eight bits.
        /// </summary>
        All = AllInternal | ExternalUsers,
        AllUsersAndAdminRoles = AllUsers | AdminRoles,
        /// <summary>
        /// 1|64 = 65.
        /// </summary>
        InternalUsersAndAdminRoles = InternalUsers | AdminRoles,
    }
}
