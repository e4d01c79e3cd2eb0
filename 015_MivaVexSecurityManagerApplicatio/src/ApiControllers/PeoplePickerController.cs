/*
 * Exposes HTTP endpoints for a people picker's lifecycle. A client first posts to initialize to
 * register a picker for a target object and picker type, and gets back a token. It then sends that
 * token to search or aad-id-search, which look up the matching picker through PeoplePickerManager
 * and query principals with it. Finally it calls dispose with the token. The token, held by
 * PeoplePickerManager, is the only state shared between these calls, so initialize must come
 * first.
 */
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.DTOs;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.PeoplePicker;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    [RoutePrefix("people-picker")]
    [LicenseStatus]
    public class PeoplePickerController : ApiController
    {
        [HttpPost]
        [Route("initialize")]
        public async Task<IHttpActionResult> InitializePeoplePicker([FromBody]InitializePeoplePickerDTO initializeInfo)
        {
            SynchronizationContextRemover context = new SynchronizationContextRemover();
            await context;

            try
            {
                // The returned token is the key that search, aad-id-search and dispose later use
                // to find this picker, so the client has to keep it.
                string peoplePickerToken = PeoplePickerManager.RegisterPeoplePicker(initializeInfo.TargetObjectIdentity, initializeInfo.PeoplePickerType);
                return Ok(new PeoplePickerDTO(peoplePickerToken));
            }
            catch (Exception ex)
            {
                // The error is logged, then replaced by a PeoplePickerException, so the caller
                // sees that type rather than the original exception.
                LogManager.WriteException(ex);
                throw new PeoplePickerException();
            }
        }

        [HttpPost]
        [Route("search")]
        public async Task<IHttpActionResult> SearchPrincipals([FromBody]PeoplePickerDTO peoplePickerInfo)
        {
            SynchronizationContextRemover context = new SynchronizationContextRemover();
            await context;

            try
            {
                BasePeoplePicker peoplePickerManagers = PeoplePickerManager.GetPeoplePickerManager(peoplePickerInfo.PeoplePickerToken);

                // A null SearchScope falls back to searching All scopes.
                var principals = peoplePickerManagers.Search(peoplePickerInfo.SearchTerm, peoplePickerInfo.SearchScope ?? SPO.PeoplePicker.SearchScopeEnum.All);
                // Duplicates are dropped by DisplayId ignoring case, keeping the first one seen;
                // the list is then cut to MaxResultCount and only then sorted by DisplayName.
                // Which principals survive therefore depends on the order Search returned them:
                // with MaxResultCount 2 and ids "b", "a", "A", "c", dedupe leaves b, a, c, Take
                // keeps b and a, and only those two are sorted.
                principals = principals.DistinctBy((Base.DTO.Principal.PeoplePickerPrincipalDTO x) => x.DisplayId.ToLower()).Take(peoplePickerManagers.MaxResultCount).OrderBy((Base.DTO.Principal.PeoplePickerPrincipalDTO x) => x.DisplayName).ToList();
                return Ok(principals);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);
                throw new PeoplePickerException();
            }
        }

        [HttpPost]
        [Route("aad-id-search")]
        public async Task<IHttpActionResult> SearchUsersByAadIds([FromBody]GuidPeoplePickerDTO peoplePickerInfo)
        {
            SynchronizationContextRemover context = new SynchronizationContextRemover();
            await context;

            try
            {
                BasePeoplePicker peoplePickerManagers = PeoplePickerManager.GetPeoplePickerManager(peoplePickerInfo.PeoplePickerToken);

                var principals = peoplePickerManagers.SearchUsersByGuids(peoplePickerInfo.Guids, peoplePickerInfo.SearchScope ?? SPO.PeoplePicker.SearchScopeEnum.All);
                // Same dedupe, cut and sort as the term search, applied to the results of the id
                // lookup.
                principals = principals.DistinctBy((Base.DTO.Principal.PeoplePickerPrincipalDTO x) => x.DisplayId.ToLower()).Take(peoplePickerManagers.MaxResultCount).OrderBy((Base.DTO.Principal.PeoplePickerPrincipalDTO x) => x.DisplayName).ToList();
                return Ok(principals);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex);
                // Unlike initialize and search, the original exception is rethrown after logging
                // instead of being replaced.
                throw;
            }
        }

        [HttpGet]
        [Route("dispose/{tokenId}")]
        public async Task<IHttpActionResult> DisposePeoplePicker(string tokenId)
        {
            SynchronizationContextRemover context = new SynchronizationContextRemover();
            await context;

            // There is no handler here, so any exception from disposing reaches the caller
            // unlogged by this action.
            PeoplePickerManager.DisposePeoplePicker(tokenId);
            return Ok();
        }
    }
}
