// Stand-in for Microsoft.SharePoint.ApplicationPages.ClientPickerQuery of the SharePoint client
// object model, which no registry here serves. The README names it. The people picker searches the
// users the context's web holds, as the service would search its user information list.
using System;
using System.Linq;
using System.Web.Script.Serialization;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Utilities;

namespace Microsoft.SharePoint.ApplicationPages.ClientPickerQuery
{
    public class ClientPeoplePickerQueryParameters
    {
        public string QueryString { get; set; }
        public PrincipalType PrincipalType { get; set; }
        public PrincipalSource PrincipalSource { get; set; }
        public bool AllowEmailAddresses { get; set; }
        public bool AllowMultipleEntities { get; set; }
        public int MaximumEntitySuggestions { get; set; }
    }

    public static class ClientPeoplePickerWebServiceInterface
    {
        /// <summary>Answers with the JSON array the service gives: Key, DisplayText, EntityType and
        /// EntityData (Email, PrincipalType) of each match.</summary>
        public static ClientResult<string> ClientPeoplePickerSearchUser(ClientRuntimeContext context, ClientPeoplePickerQueryParameters queryParams)
        {
            var web = (context as ClientContext)?.Web;
            var term = queryParams.QueryString ?? string.Empty;
            var matches = (web == null ? Enumerable.Empty<User>() : web.SiteUsers.AsEnumerable())
                .Where(u => (queryParams.PrincipalType & u.PrincipalType) != 0)
                .Where(u => (u.Title ?? "").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0
                         || (u.LoginName ?? "").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0
                         || (u.Email ?? "").IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(queryParams.MaximumEntitySuggestions > 0 ? queryParams.MaximumEntitySuggestions : int.MaxValue)
                .Select(u => new
                {
                    Key = u.LoginName,
                    DisplayText = u.Title,
                    EntityType = u.PrincipalType == PrincipalType.User ? "User" : u.PrincipalType == PrincipalType.SharePointGroup ? "SPGroup" : "FormsRole",
                    EntityData = new { Email = u.Email, PrincipalType = u.PrincipalType.ToString() }
                }).ToArray();
            return new ClientResult<string>(new JavaScriptSerializer().Serialize(matches));
        }
    }
}
