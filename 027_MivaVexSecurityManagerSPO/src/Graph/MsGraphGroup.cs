/*
 * Flattens a Microsoft Graph Group into a plain IMsGraphGroup model, reading both typed properties
 * and untyped AdditionalData entries. The constructor copies fields, converts dates to UTC, raises
 * the creation date to a floor value and detects Teams groups from provisioning options. Only then
 * does it classify the group, because the classification reads IsTeamsGroup, MailEnabled and
 * SecurityEnabled set earlier.
 */
using Microsoft.Graph;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public class MsGraphGroup : IMsGraphGroup
    {
        /// <summary>
        /// Floor for CreatedDateTime; an earlier or unset creation date (default DateTime.MinValue)
        /// is raised to this value at the end of the constructor.
        /// </summary>
        private static readonly DateTime _minDbDateTime = DateTimeUtils.NeverValue;

        public string DisplayName { get; set; }
        public string Id { get; set; }
        public IEnumerable<string> GroupTypes { get; set; }
        public IEnumerable<string> CreationOptions { get; set; }
        public string Mail { get; set; }
        public bool? MailEnabled { get; set; }
        public string MailNickname { get; set; }
        public bool? SecurityEnabled { get; set; }
        public string Visibility { get; set; }
        public string ProxyAddresses { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string RootSiteUrl { get; set; }
        public bool IsTeamsGroup { get; set; }
        public bool? IsTeamArchived { get; set; }
        public string TeamPageUrl { get; set; }
        public string Description { get; set; }
        public Team TeamData { get; set; }
        public List<GroupSimpleMember> Owners { get; set; }
        public List<GroupSimpleMember> Users { get; set; }
        public int NumberOfChannels { get; set; }
        public DateTimeOffset? DeletedDateTime { get; set; }
        
        /// <summary>
        /// True only when the group was detected as a team and TeamData was assigned afterwards;
        /// the constructor never sets TeamData.
        /// </summary>
        public bool ContainsTeamData()
        {
            return IsTeamsGroup && TeamData != null;
        }

        public Guid SiteId { get; set; }

        public SecurityGroupTypeEnum? Type { get; set; }

        public MsGraphGroup (Group group)
        {
            DisplayName = group.DisplayName;

            Id = group.Id;
            GroupTypes = group.GroupTypes;
            // creationOptions arrives only through AdditionalData; a value that is not a JArray
            // gives null rather than throwing.
            CreationOptions = group.AdditionalData.ContainsKey("creationOptions") 
                ? (group.AdditionalData["creationOptions"] as JArray)?.ToObject<List<string>>()
                : null;

            Mail = group.Mail;
            MailEnabled = group.MailEnabled;
            MailNickname = group.MailNickname;
            SecurityEnabled = group.SecurityEnabled;
            Visibility = group.Visibility;
            DisplayName = group.DisplayName;
            // A null ProxyAddresses becomes an empty string; otherwise entries are joined with a
            // comma and a space.
            ProxyAddresses = string.Join(", ", group.ProxyAddresses ?? Enumerable.Empty<string>());
            DeletedDateTime = group.DeletedDateTime;
            Description = group.Description;

            // Replaces the copied offset with its UTC instant, so the stored DateTimeOffset
            // carries a zero offset.
            if (group.DeletedDateTime != null)
            {
                DeletedDateTime = group.DeletedDateTime.Value.UtcDateTime;
            }

            // Prefers the typed CreatedDateTime. If it is absent, a string createdDateTime in
            // AdditionalData is parsed with the installed UI culture and adjusted to universal
            // time. A non-string value leaves the default.
            if (group.CreatedDateTime != null)
            {
                CreatedDateTime = group.CreatedDateTime.Value.UtcDateTime;
            }
            else if (group.AdditionalData.ContainsKey("createdDateTime") &&
                (group.AdditionalData["createdDateTime"] is string))
            {
                var createdDate = (string)group.AdditionalData["createdDateTime"];
                CreatedDateTime = DateTime.Parse(createdDate, CultureInfo.InstalledUICulture, DateTimeStyles.AdjustToUniversal);
            }

            // True when the provisioning options' text contains Team; a missing key leaves
            // IsTeamsGroup false.
            if (group.AdditionalData.ContainsKey("resourceProvisioningOptions"))
            {
                group.AdditionalData.TryGetValue("resourceProvisioningOptions", out object resourceProvisioningOptionsValue);
                IsTeamsGroup = resourceProvisioningOptionsValue != null &&
                    resourceProvisioningOptionsValue.ToString().Contains("Team");
            }

            this.CreatedDateTime = this.CreatedDateTime > _minDbDateTime ? this.CreatedDateTime : _minDbDateTime;
            this.Type = this.getSecurityGroupType();
        }

        /// <summary>
        /// Checks run in priority order: unified, team or Yammer groups are MicrosoftGroup; then
        /// mail and security both true give MailSecurity, mail alone MailOnly, security alone
        /// SecurityOnly. GetValueOrDefault treats null as false, so MailEnabled null with
        /// SecurityEnabled false matches nothing and returns null.
        /// </summary>
        private SecurityGroupTypeEnum? getSecurityGroupType()
        {
            if (this.IsUnifiedGroup() || this.IsTeamsGroup || this.IsYammerGroup())
            {
                return SecurityGroupTypeEnum.MicrosoftGroup;
            }

            if (this.MailEnabled.GetValueOrDefault() == true)
            {
                if (this.SecurityEnabled.GetValueOrDefault() == true)
                {
                    return  SecurityGroupTypeEnum.MailSecurity;
                }
            }

            if (this.MailEnabled.GetValueOrDefault() == true)
            {
                return SecurityGroupTypeEnum.MailOnly;
            }

            if (this.SecurityEnabled.GetValueOrDefault() == true)
            {
                return SecurityGroupTypeEnum.SecurityOnly;
            }

            return null;
        }
    }
}
