/*
 * Value object describing a Microsoft Teams team to provision, built on ProvisionObjectBase for
 * its name. The constructor demands at least one member with the owner role and a non-empty name,
 * and MailNickname derives an alias from the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

namespace MivaVex.Point.Provisioning.Domain.ValueObjects.MicrosoftTeams
{
    public class
        MicrosoftTeam: ProvisionObjectBase
    {
        public string TemplateId { get; private set; }

        public string Description { get; private set; }

        public bool IsPrivate { get; private set; }

        public bool ShowInOutlook { get; private set; }

        public List<MicrosoftTeamMember> Members { get; private set; }

        public MicrosoftTeam(string name,
                             string templateId,
                             string description,
                             bool isPrivate,
                             bool showInOutlook,
                             List<MicrosoftTeamMember> members) : base(name)
        {
            // The role match is exact and case-sensitive, so a member whose roles hold "Owner"
            // does not count. A null members list throws from Any before the name is checked.
            if (!members.Any(x => x.Roles.Contains("owner"))) {
                throw new System.ArgumentException("Team needs to have at least 1 owner");
            }

            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentException("Team needs to have a name");
            }

            TemplateId = templateId;
            Description = description;
            ShowInOutlook = showInOutlook;
            IsPrivate = isPrivate;
            Members = members;
        }

        /// <summary>
        /// The mail nickname of a team is max 64 characters and acts as an alias.
        /// </summary>
        public string MailNickname
        {
            get
            {
                // Removes whitespace and the characters [ ] ; \ . : < > , ( ) @ and the double
                // quote, then cuts the result to 64 characters; for example, "Sales Team (EU)"
                // becomes "SalesTeamEU".
                char[] name = Regex.Replace(this.Name, @"\s+|[\[\;\\\.\:\<\>\,\(\)\@\]\""]", "")
                             .ToCharArray()
                             .Take(64)
                             .ToArray();
                return new string(name);
            }
        }


        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Name;
            yield return Description;
            yield return TemplateId;
            yield return ShowInOutlook;
            yield return IsPrivate;
            yield return Members;
        }
    }
}
