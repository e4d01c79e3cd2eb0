/*
 * Builds the JSON body for creating a Microsoft 365 group through Microsoft Graph from a
 * MicrosoftTeam value. The constructor sets every property once, and the private setters keep the
 * object fixed after that. When Newtonsoft serializes it, the properties marked to ignore nulls
 * are left out entirely whenever the team supplies nothing for them.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
    internal class CreateO365GroupRequest
    {
        public string DisplayName { get; private set; }
        /// <summary>
        /// The constructor turns an empty description into null, so the key is omitted rather than
        /// sent as an empty string.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; private set; }
        public bool SecurityEnabled { get; private set; }
        public List<string> GroupTypes { get; private set; }
        public bool MailEnabled { get; private set; }
        public string MailNickname { get; private set; }
        public string Visibility { get; private set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> ResourceBehaviorOptions { get; private set; }
        /// <summary>
        /// Each entry is a Graph user URL bound through the odata.bind annotation. The list stays
        /// null when no member has the owner role, so the key is omitted.
        /// </summary>
        [JsonProperty("owners@odata.bind", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Owners { get; private set; }
        [JsonProperty("members@odata.bind", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Members { get; private set; }
        
        
        public CreateO365GroupRequest(MicrosoftTeam microsoftTeam)
        {
            DisplayName = microsoftTeam.Name;
            Description = string.IsNullOrEmpty(microsoftTeam.Description) ? null : microsoftTeam.Description;
            // A "Unified" group type, together with MailEnabled true and SecurityEnabled false, is
            // the combination Graph uses for a Microsoft 365 group.
            GroupTypes = new List<string>
            {
                "Unified"
            };
            SecurityEnabled = false;
            Visibility = microsoftTeam.IsPrivate ? "Private" : "Public";
            MailEnabled = true;
            MailNickname = microsoftTeam.MailNickname;

            // Members whose Roles contain "owner" go to Owners and all others go to Members, so
            // each member lands in exactly one list. For example, a member with roles ["owner",
            // "member"] is sent only as an owner.
            var owners = microsoftTeam.Members
                .Where(x=>x.Roles.Contains("owner"))
                .Select(x=>$"https://graph.microsoft.com/v1.0/users/{x.UserId}")
                .ToList();
            
            if (owners.Count > 0)
            {
                Owners = owners;
            }
            
            var members = microsoftTeam.Members
                .Where(x=>!x.Roles.Contains("owner"))
                .Select(x=>$"https://graph.microsoft.com/v1.0/users/{x.UserId}")
                .ToList();

            if(members.Count > 0)
            {
                Members = members;
            }

            // This option is set only when the team should not show in Outlook. Otherwise it stays
            // null and is left out of the body.
            if (!microsoftTeam.ShowInOutlook)
            {
                ResourceBehaviorOptions = new List<string>
                {
                    "HideGroupInOutlook"
                };
            }
        }
    }
}
