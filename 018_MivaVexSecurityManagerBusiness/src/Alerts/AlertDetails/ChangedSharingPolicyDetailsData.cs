/*
 * Carries the old and new sharing policy of a changed-sharing-policy alert and maps each policy's
 * three sharing flags to one capability value.
 */
using System;
using System.Text;
using MivaVex.SecurityManager.Base.Enums.SPO;

namespace MivaVex.SecurityManager.Business.Alerts.AlertDetails
{
    public class ChangedSharingPolicyDetailsData : SiteAlertDetailsData
    {
        public SharingPolicyChangedEventData OldSharingPolicy { get; set; }

        public SharingPolicyChangedEventData NewSharingPolicy { get; set; }

        protected override void generateAdditionalHtml(StringBuilder stringBuilder)
        {
            // The site row is added only when a site URL is set, so alerts without a site show
            // just the base rows.
            if (!string.IsNullOrEmpty(SiteUrl))
            {
                base.generateAdditionalHtml(stringBuilder);
            }
        }
    }

    public class SharingPolicyChangedEventData
    {
        public bool ShareWithAnyone { get; set; }
        public bool ShareWithGuests { get; set; }
        public bool ShareWithExistingGuestsOnly { get; set; }

        public bool OnlyPeopleInOrganization =>
            !ShareWithAnyone && !ShareWithGuests && !ShareWithExistingGuestsOnly;

        /// <summary>
        /// The first true flag wins: with both ShareWithAnyone and ShareWithGuests set, the result
        /// is ExternalUserAndGuestSharing. With no flag set it is Disabled, which matches
        /// OnlyPeopleInOrganization.
        /// </summary>
        public ExternalSharingCapabilityEnum GetPolicy()
        {
            if (ShareWithAnyone) return ExternalSharingCapabilityEnum.ExternalUserAndGuestSharing;
            if (ShareWithGuests) return ExternalSharingCapabilityEnum.ExternalUserSharingOnly;
            if (ShareWithExistingGuestsOnly) return ExternalSharingCapabilityEnum.ExistingExternalUserSharingOnly;

            return ExternalSharingCapabilityEnum.Disabled;
        }

        public string GetPolicyString()
        {
            return GetPolicy().GetDescription() ?? "";
        }
    }
}
