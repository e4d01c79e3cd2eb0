/*
 * Searches SharePoint principals through the client-side people picker web service and turns each
 * JSON entity it returns into a PeoplePickerPrincipalDTO stamped with the site id given at
 * construction. Search builds the query parameters, taking the principal types from
 * getPrincipalTypeFromSearchScope, and runs the request on the shared ClientContext. It then
 * parses the JSON reply as an array of dictionaries. Each entry's type comes from
 * EntityData.PrincipalType when that value is recognised, and otherwise from the entity's
 * EntityType.
 */
using Microsoft.SharePoint.ApplicationPages.ClientPickerQuery;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Utilities;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.SPO.Model;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.PeoplePicker
{

    public class CSOMPeoplePicker : IPeoplePicker
    {
        /// <summary>
        /// The query is queued and executed on this context, so every Search runs against whatever
        /// site the context is bound to.
        /// </summary>
        protected ClientContext _context;
        /// <summary>
        /// Copied into every returned DTO; it is not sent with the query.
        /// </summary>
        private readonly int _siteId;

        public int MaxResultCount { get; }

        public CSOMPeoplePicker(ClientContext context, int siteId)
        {
            // Fixed at 50 and passed as MaximumEntitySuggestions, which caps the number of
            // suggestions requested per search.
            MaxResultCount = 50;

            _context = context;
            _siteId = siteId;
        }

        public List<PeoplePickerPrincipalDTO> Search(string searchTerm, SearchScopeEnum searchScope = SearchScopeEnum.All)
        {
            ClientPeoplePickerQueryParameters queryParams = new ClientPeoplePickerQueryParameters();
            queryParams.QueryString = searchTerm;
            queryParams.PrincipalType = getPrincipalTypeFromSearchScope(searchScope);
            queryParams.PrincipalSource = (PrincipalSource.UserInfoList | PrincipalSource.Windows | PrincipalSource.MembershipProvider | PrincipalSource.RoleProvider);
            // Only single entities are requested, and plain e-mail addresses are not accepted as
            // results.
            queryParams.AllowEmailAddresses = false;
            queryParams.AllowMultipleEntities = false;
            queryParams.MaximumEntitySuggestions = MaxResultCount;

            // This only queues the call; clientResult.Value stays unset until the ExecuteQuery on
            // the next line has run.
            ClientResult<string> clientResult = ClientPeoplePickerWebServiceInterface.ClientPeoplePickerSearchUser(_context, queryParams);

            _context.ExecuteQueryCustomMivaVex(5);

            List<PeoplePickerPrincipalDTO> result = new List<PeoplePickerPrincipalDTO>();

            // A missing or empty reply yields an empty list rather than an error.
            if (clientResult == null || string.IsNullOrEmpty(clientResult.Value))
            {
                return result;
            }

            // The reply is a JSON array whose elements are cast directly to string-keyed
            // dictionaries in the loop below.
            object jsonObj = _context.ParseObjectFromJsonString((string)clientResult.Value);

            if (jsonObj == null)
            {
                return result;
            }

            foreach (Dictionary<string, object> userDictionary in (object[])jsonObj)
            {
                PeoplePickerPrincipalDTO pickerInfo = new PeoplePickerPrincipalDTO();

                pickerInfo.SiteId = _siteId;


                // Every key is optional: a missing DisplayText, Key or Email leaves that DTO
                // property at its default.
                if (userDictionary.ContainsKey("DisplayText"))
                {
                    pickerInfo.DisplayName = (string)userDictionary["DisplayText"];
                }

                if (userDictionary.ContainsKey("Key"))
                {
                    pickerInfo.Id = (string)userDictionary["Key"];
                    // Id keeps the full key exactly as returned, while DisplayId holds the login
                    // name that PrincipalNameResolver derives from it.
                    pickerInfo.DisplayId = PrincipalNameResolver.GetPureLoginNameForUser(pickerInfo.Id);
                }

                // Records whether EntityData produced a recognised type, and EntityType is
                // consulted only when it did not. For example, PrincipalType "SharePointGroup"
                // sets the flag, while any other unlisted value leaves it false and falls through
                // to EntityType.
                bool principalTypeSet = false;
                if (userDictionary.ContainsKey("EntityData"))
                {
                    var entityData = (Dictionary<string, object>)userDictionary["EntityData"];
                    if (entityData != null)
                    {
                        if (entityData.ContainsKey("PrincipalType"))
                        {
                            string principalTypeStr = (string)entityData["PrincipalType"];
                            // Comparisons are ordinal and case-sensitive, so "user" would not
                            // match.
                            if (string.CompareOrdinal(principalTypeStr, "User") == 0)
                            {
                                pickerInfo.PrincipalType = PrincipalTypeEnum.SharePointUser;
                                pickerInfo.IsExternalUser = ClientUser.IsUserExternal(pickerInfo.Id);
                                principalTypeSet = true;
                            }
                            else if (string.CompareOrdinal(principalTypeStr, "SecurityGroup") == 0)
                            {
                                pickerInfo.PrincipalType = PrincipalTypeEnum.AzureSecurityGroup;
                                principalTypeSet = true;
                            }
                            else if (string.CompareOrdinal(principalTypeStr, "SharePointGroup") == 0)
                            {
                                pickerInfo.PrincipalType = PrincipalTypeEnum.SharePointGroup;
                                principalTypeSet = true;
                            }
                        }

                        if (entityData.ContainsKey("Email"))
                        {
                            pickerInfo.Email = (string)entityData["Email"];
                        }
                    }
                }

                // This fallback runs when EntityData is absent, null or carried no known type. If
                // EntityType is also missing, PrincipalType keeps the DTO default.
                if (principalTypeSet == false && userDictionary.ContainsKey("EntityType"))
                {
                    string entityType = (string)userDictionary["EntityType"];
                    if (string.CompareOrdinal(entityType, "User") == 0)
                    {
                        pickerInfo.PrincipalType = PrincipalTypeEnum.SharePointUser;
                        // The external-user flag is set here and for users typed through
                        // EntityData.
                        pickerInfo.IsExternalUser = ClientUser.IsUserExternal(pickerInfo.Id);
                    }
                    else if (string.CompareOrdinal(entityType, "FormsRole") == 0 || string.CompareOrdinal(entityType, "SecGroup") == 0)
                    {
                        // Both FormsRole and SecGroup entities map to the Azure security group
                        // type.
                        pickerInfo.PrincipalType = PrincipalTypeEnum.AzureSecurityGroup;
                    }
                    else if (string.CompareOrdinal(entityType, "SharePointGroup") == 0)
                    {
                        pickerInfo.PrincipalType = PrincipalTypeEnum.SharePointGroup;
                    }
                    else
                    { // default case
                        // Any other EntityType is treated as a SharePoint user, but unlike the
                        // User branch this one does not compute IsExternalUser.
                        pickerInfo.PrincipalType = PrincipalTypeEnum.SharePointUser;
                    }
                }

                result.Add(pickerInfo);
            }

            return result;
        }
        
        public List<PeoplePickerPrincipalDTO> SearchUsersByGuids(List<string> guids, SearchScopeEnum searchScope = SearchScopeEnum.All)
        {
            return new List<PeoplePickerPrincipalDTO>();
        }

        /// <summary>
        /// Maps scope flags to CSOM PrincipalType bits. All maps directly to users, security groups
        /// and SharePoint groups. Otherwise each flag is tested with (scope &amp; flag) == flag, so
        /// it counts only when all of its bits are present, and the matching types are ORed
        /// together. For example, InternalUsers | SharepointGroups gives User | SharePointGroup,
        /// and a scope with none of the three flags leaves the default value, zero.
        /// </summary>
        protected PrincipalType getPrincipalTypeFromSearchScope(SearchScopeEnum searchScope)
        {
            PrincipalType principalType = default;

            if (searchScope == SearchScopeEnum.All)
                principalType = PrincipalType.SecurityGroup | PrincipalType.SharePointGroup | PrincipalType.User;
            else
            {
                if ((searchScope & SearchScopeEnum.InternalUsers) == SearchScopeEnum.InternalUsers)
                    principalType |= PrincipalType.User;
                if ((searchScope & SearchScopeEnum.AllSecurityGroups) == SearchScopeEnum.AllSecurityGroups)
				{
                    principalType |= PrincipalType.SecurityGroup;
                }
                if ((searchScope & SearchScopeEnum.SharepointGroups) == SearchScopeEnum.SharepointGroups)
                    principalType |= PrincipalType.SharePointGroup;
            }

            return principalType;
        }
    }
}
