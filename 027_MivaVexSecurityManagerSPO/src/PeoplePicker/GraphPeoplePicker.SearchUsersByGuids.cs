/*
 * Resolves directory object ids to people-picker principals by starting all user lookups at once,
 * waiting for every one, then mapping and filtering the users found. Output keeps the input's
 * order, and an empty list gives an empty result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.SPO.PeoplePicker
{
    internal partial class GraphPeoplePicker
    {
        /// <summary>
        /// Looks each object id up among the directory's users, keeping those still enabled and
        /// dropping external users unless the scope asks for them.
        /// </summary>
        public List<PeoplePickerPrincipalDTO> SearchUsersByGuids(List<string> guids, SearchScopeEnum searchScope = SearchScopeEnum.All)
        {
            // One request starts per id, so a duplicated id is fetched twice and can yield two
            // entries.
            var tasks = guids.Select(guid => executeRequestAsync(() => _graphServiceClient.Users[guid].Request().GetAsync(), 5)).ToArray();
            // If any request faults, WaitAll throws an AggregateException and nothing is returned.
            Task.WaitAll(tasks);

            // Users whose AccountEnabled is null pass the filter, since only an explicit false
            // drops them.
            return tasks.Select(t => t.Result)
                .Where(result => result != null)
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
                .Where(user => user.IsDeleted != true && user.SignInEnabled != false)
                .Where(user => searchScope.HasFlag(SearchScopeEnum.ExternalUsers) || !user.IsExternalUser)
                .ToList();
        }
    }
}
