/*
 * Reports site renames. The old and new names come from tags in each record's EventData, not from
 * getDetails, so GenerateAlertDetails is replaced.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
    public class RenamedSiteAlert : SiteAdministrationActivitiesAlertBase
    {
        public RenamedSiteAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
        {
        }
        
        /// <summary>
        /// Fills the same fields as the base loop. Only Details differs: it is built from two regex
        /// captures passed through getSiteName, so a missing tag yields an empty name.
        /// </summary>
        public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
        {
            foreach (SharePointSharingAuditData auditDataRecord in AuditData)
            {
                string eventData = auditDataRecord.EventData;

                var alertData = new SiteAlertDetailsData()
                {
                    PerformedBy = auditDataRecord.UserId,
                    PerformedOn = auditDataRecord.CreationTime,
                    IpAddress = auditDataRecord.IpAddress,
                    SiteUrl = auditDataRecord.ObjectId,
                    SiteGuid = Guid.TryParse(auditDataRecord.Site, out var siteGuid) ? siteGuid : (Guid?)null,
                    SiteDatabaseId = getSiteDatabaseId(),
                    Details = $"Site renamed from {getSiteName(getIdentity(eventData))} to {getSiteName(getNewSiteUrl(eventData))}",
                };

                yield return alertData;
            }
        }
        
        /// <summary>
        /// The match is case-insensitive and greedy, and '.' does not cross newlines, so the
        /// capture runs to the last closing tag on the same line. No match returns an empty string.
        /// </summary>
        private string getIdentity(string eventData) => Regex.Match(eventData, "(?i)<Identity>(.*)</Identity>").Groups[1].Value;
        
        private string getNewSiteUrl(string eventData) => Regex.Match(eventData, "(?i)<NewSiteUrl>(.*)</NewSiteUrl>").Groups[1].Value;

        /// <summary>
        /// Not reached while GenerateAlertDetails is overridden, since the base loop is the only
        /// shown caller of getDetails.
        /// </summary>
        protected override string getDetails(SharePointSharingAuditData auditData) => throw new NotImplementedException("Ignore");
        
    }
}
