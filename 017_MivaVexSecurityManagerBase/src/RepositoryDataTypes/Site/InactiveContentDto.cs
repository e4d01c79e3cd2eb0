/*
 * Carries one inactive-content row and works out, per service, whether it counts as active. Each
 * Is…Used property calls isUsed on every read using the current SiteType and UnusedDays, so those
 * must be set before the values are read.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class InactiveContentDto
    {
        public int DatabaseId { get; set; }
        public string Name { get; set; }
        public EntityTypeEnum EntityType { get; set; }
        public DateTime? SharePointLastActivityDate { get; set; }
        public DateTime? TeamsLastActivityDate { get; set; }
        public DateTime? ExchangeLastActivityDate { get; set; }
        public DateTime? YammerLastActivityDate { get; set; }
        public DateTime? KeepUntilDate { get; set; }
        public string PrimaryOwner { get; set; }
        public int? OwnerId { get; set; }

        public ActivityTypeEnum? IsSharePointUsed => isUsed(SharePointLastActivityDate, nameof(SharePointLastActivityDate));

        public ActivityTypeEnum? IsTeamsUsed => isUsed(TeamsLastActivityDate, nameof(TeamsLastActivityDate));

        public ActivityTypeEnum? IsExchangeUsed => isUsed(ExchangeLastActivityDate, nameof(ExchangeLastActivityDate));

        public ActivityTypeEnum? IsYammerUsed => isUsed(YammerLastActivityDate, nameof(YammerLastActivityDate));


        private ActivityTypeEnum? isUsed(DateTime? date, string propName)
        {
            // Teams yields null unless SiteType.IsTeam() is true, Exchange yields null for classic
            // and OneDrive sites, and Yammer yields null unless SiteType.IsYammer() is true;
            // SharePoint is never null.
            if (propName.Equals(nameof(TeamsLastActivityDate)))
            {
                if (!SiteType.IsTeam()) return null;
            }
            else if (propName.Equals(nameof(ExchangeLastActivityDate)))
            {
                if (SiteType == SiteTypeEnum.ClassicSite || SiteType == SiteTypeEnum.OneDrive) return null;
            }
            else if (propName.Equals(nameof(YammerLastActivityDate)))
            {
                if (!SiteType.IsYammer()) return null;
            }
            // A missing date counts as inactive. Example with UnusedDays 30: activity 10 days ago
            // gives 10 < 30, so Active; activity 45 days ago gives Inactive. A time of day in the
            // date makes the day count fractional.
            return date != null
                ? (DateTime.Today - date.Value).TotalDays < UnusedDays
                    ? ActivityTypeEnum.Active
                    : ActivityTypeEnum.Inactive
                : ActivityTypeEnum.Inactive;
        }

        public int UnusedDays { get; set; }
        public SiteTypeEnum SiteType { get; set; }
    }
}
