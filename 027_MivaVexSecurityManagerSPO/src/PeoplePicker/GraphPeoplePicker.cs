/*
 * Searches directory users, groups and directory roles through Microsoft Graph and merges them
 * into one list of PeoplePickerPrincipalDTO. Search starts one asynchronous query for each area
 * the scope flags select, blocks until all of them finish, concatenates the results and sorts them
 * by display name. Every query goes through executeRequestAsync on the _graphServiceClient
 * supplied by GraphLoaderBase. Users and groups are narrowed on the server by prefix matches in an
 * OData filter, and the returned items are then filtered further in memory.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.PeoplePicker
{
    internal partial class GraphPeoplePicker : GraphLoaderBase, IPeoplePicker
    {
        /// <summary>
        /// Set to 50 by the constructor and sent as $top for the user and group queries; the
        /// directory role query is not capped.
        /// </summary>
        public int MaxResultCount { get; }

        public GraphPeoplePicker(IPointAuthenticationContext pointAuthenticationContext, IHttpClientFactory graphHttpClient, IGraphServiceClientFactory graphServiceClientFactory) : base(pointAuthenticationContext, graphHttpClient, graphServiceClientFactory, false)
        {
            MaxResultCount = 50;
        }
        
        public List<PeoplePickerPrincipalDTO> Search(string searchTerm, SearchScopeEnum searchScope = SearchScopeEnum.All)
        {
            try
            {
                // The queries run concurrently, and each one is added only if the scope asks for
                // it. A scope that selects none of them produces an empty array, which WaitAll
                // returns from at once, so the result is an empty list.
                var tasks = new List<Task<List<PeoplePickerPrincipalDTO>>>();

                if (searchScope.HasFlag(SearchScopeEnum.InternalUsers))
                    tasks.Add(SearchUsers(searchTerm, searchScope.HasFlag(SearchScopeEnum.ExternalUsers)));

                // The group query runs when the scope shares any bit with mask 30;
                // isGroupTypeInScope later decides, group by group, which kinds are kept.
                if (((int)searchScope & 30) > 0)
                    tasks.Add(SearchSecurityGroups(searchTerm, searchScope));

                // AdminRoles adds a third, independent query over directory roles.
                if (searchScope.HasFlag(SearchScopeEnum.AdminRoles))
                    tasks.Add(SearchAdminRoles(searchTerm));


                List<PeoplePickerPrincipalDTO> result;
                var tasksList = tasks.ToArray();

                // Blocks the calling thread. If any task faults, WaitAll throws an
                // AggregateException and no partial results are returned.
                Task.WaitAll(tasksList);

                result = new List<PeoplePickerPrincipalDTO>();
                // Result is read only after WaitAll has returned, so it does not block here.
                foreach (Task<List<PeoplePickerPrincipalDTO>> t in tasks)
                    result.AddRange(t.Result);

                // Sorted by DisplayName with the default comparer, so results from the different
                // queries are interleaved rather than grouped by type.
                return result.OrderBy(x => x.DisplayName).ToList();
            }
            catch (AggregateException e)
            {
                // A user cancellation is unwrapped and rethrown on its own so that callers can
                // catch it directly.
                if (e.InnerExceptions.Any(x => x is Exceptions.UserCancelledException))
                {
                    throw e.InnerExceptions.First(x => x is Exceptions.UserCancelledException);
                }

                // Any other failure propagates as the original AggregateException.
                throw;
            }
        }
        
        /// <summary>
        /// https://graph.microsoft.com/v1.0/users?$filter=startswith(displayName,'{search-term}') or startswith(givenName,'{search-term}') or startswith(surname,'{search-term}') or startswith(mail,'{search-term}') or startswith(userPrincipalName,'{search-term}')
        /// </summary>
        public async Task<List<PeoplePickerPrincipalDTO>> SearchUsers(string searchTerm, bool includeExternalUsers)
        {
            // Quotes are doubled to keep the term inside the OData string literal: "  O'Neil "
            // becomes "O''Neil".
            var filterTerm = escapeFilterValue(searchTerm);

            // The server returns at most MaxResultCount users matching any of the five prefixes.
            // The filters after the projection run locally, so the list can be shorter than that.
            // A user is dropped only when it is deleted or AccountEnabled is explicitly false, so
            // a null AccountEnabled keeps the user. External users are dropped unless
            // includeExternalUsers is true.
            return (await executeRequestAsync(() => _graphServiceClient.Users
                .Request()
                .Filter($"startswith(displayName, '{filterTerm}') or startswith(givenName,'{filterTerm}') or startswith(surname,'{filterTerm}') " +
                        $"or startswith(mail,'{filterTerm}') or startswith(userPrincipalName,'{filterTerm}')")
                .Top(MaxResultCount)
                .GetAsync(), 5))
                .Select(result => new PeoplePickerPrincipalDTO()
                {
                    Id = result.Id,
                    DisplayId = result.UserPrincipalName,
                    DisplayName = result.DisplayName,
                    PrincipalType = PrincipalTypeEnum.User,
                    Email = result.Mail,
                    IsExternalUser = ClientUser.IsUserExternal(result.UserPrincipalName),
                    IsDeleted = result.DeletedDateTime.HasValue,
                    SignInEnabled = result.AccountEnabled 
                })
                .Where(user => (user.IsDeleted != true && user.SignInEnabled != false))
                .Where(user => includeExternalUsers || !user.IsExternalUser)
                .ToList();
        }


        /// <summary>
        /// https://graph.microsoft.com/v1.0/directoryRoles
        /// </summary>
        public async Task<List<PeoplePickerPrincipalDTO>> SearchAdminRoles(string searchTerm)
        {
            // Directory roles are fetched without a server filter and matched locally by a
            // case-insensitive prefix on DisplayName, which is why the search term is not escaped
            // here.
            return (await executeRequestAsync(() => _graphServiceClient.DirectoryRoles
                .Request()
                .GetAsync(), 5))
                .Where(x => x.DisplayName.StartsWith(searchTerm, StringComparison.InvariantCultureIgnoreCase))
                .Select(result => new PeoplePickerPrincipalDTO()
                {
                    Id = result.Id,
                    DisplayId = result.Id.GetNameWithClaimsForPrincipal(PrincipalTypeEnum.AzureADRole),
                    DisplayName = result.DisplayName,
                    PrincipalType = PrincipalTypeEnum.AzureADRole
                })
                .ToList();
        }
        


        /// <summary>
        /// https://graph.microsoft.com/v1.0/groups?$filter=startswith(displayName,'{search-term}') or startswith(mailNickname,'{search-term}') or startswith(mail,'{search-term}')
        /// </summary>
        public async Task<List<PeoplePickerPrincipalDTO>> SearchSecurityGroups(string searchTerm, SearchScopeEnum searchScope)
        {
            var filterTerm = escapeFilterValue(searchTerm);

            // Only the selected properties come back, and each whole group is passed to
            // GetGroupType. The principal type depends on global state in SecurityManagerUtils:
            // groups get Domain_AzureSecurityGroup only when a role-assignment constraint exists
            // and the current scan mode is DomainGroups. The scope check runs after the $top cap,
            // so fewer than MaxResultCount groups can be returned.
            var groups = (await executeRequestAsync(() => _graphServiceClient.Groups
                .Request()
                .Filter($"startswith(displayName,'{filterTerm}') or startswith(mailNickname,'{filterTerm}') or startswith(mail,'{filterTerm}')")
                .Top(MaxResultCount)
                .Select("description,id,displayName,mail,groupTypes,mailEnabled,securityEnabled")
                .GetAsync(), 5))
                .Select(result => new PeoplePickerPrincipalDTO()
                {
                    Id = result.Id,
                    DisplayId = result.Id.GetNameWithClaimsForPrincipal(PrincipalTypeEnum.AzureSecurityGroup),
                    DisplayName = result.DisplayName,
                    Description = result.Description,
                    PrincipalType = SecurityManagerUtils.IsThereAnyConstraintOnRoleAssignment && SecurityManagerUtils.CurrentScanMode == ScanMode.DomainGroups ? PrincipalTypeEnum.Domain_AzureSecurityGroup : PrincipalTypeEnum.AzureSecurityGroup,
                    Email = result.Mail,
                    SecurityGroupType = result.GetGroupType()
                }
                )
                .Where(x => isGroupTypeInScope(x.SecurityGroupType, searchScope))
                .ToList();

            
            return groups;
        }

        private static string escapeFilterValue(string value)
        {
            // Trim runs before the quotes are doubled, so leading and trailing spaces never reach
            // the filter.
            return value.Trim().Replace("'", "''");
        }

        /// <summary>
        /// Each group kind is admitted by exactly one scope flag, and HasFlag requires all bits of
        /// that flag. For example, a Security group passes only if RegularSecurityGroups is set. A
        /// null or unlisted group type is never in scope.
        /// </summary>
        private bool isGroupTypeInScope(SecurityGroupTypeEnum? groupType, SearchScopeEnum searchScope)
        {
            switch (groupType)
            {
                case (SecurityGroupTypeEnum.Microsoft365): return searchScope.HasFlag(SearchScopeEnum.UnifiedGroups);
                case (SecurityGroupTypeEnum.Security): return searchScope.HasFlag(SearchScopeEnum.RegularSecurityGroups);
                case (SecurityGroupTypeEnum.Mail_Security): return searchScope.HasFlag(SearchScopeEnum.MailEnabledGroups);
                case (SecurityGroupTypeEnum.Distribution): return searchScope.HasFlag(SearchScopeEnum.DistributionGroups);
                default: return false;
            }
        }
    }
}
