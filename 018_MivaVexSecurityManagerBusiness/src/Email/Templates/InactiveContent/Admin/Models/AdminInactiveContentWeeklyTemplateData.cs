/*
 * Holds the data for the admin weekly inactive content email. The two link properties build
 * filtered links into lifecycle governance pages for the tenant each time they are read. The hide
 * flag is derived from RequiresAttentionCount.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using System;
using System.Collections.Specialized;

namespace MivaVex.SecurityManager.Business.Email.Templates.InactiveContent.Admin.Models
{
    public class AdminInactiveContentWeeklyTemplateData
    {
        public string AdminName { get; set; }
        public string AdminEmail { get; set; }

        public DateTime DatePeriodFrom { get; set; }
        public DateTime DatePeriodTo { get; set; }

        public int InactiveCount { get; set; }
        public int RequiresAttentionCount { get; set; }

        public int TenantId { get; set; }
        public Guid TenantGuid { get; set; }

        /// <summary>
        /// Builds a link to the lifecycle overview, filtered by the inactive content date filter.
        /// The IDs[] value is the DateFilterDTO for AfterLastWeekStartingSunday, serialized as JSON
        /// with the application's default settings.
        /// </summary>
        public string DiscoverMoreLink { get =>
                EmailHelper.CreateLinkToPoint($"/{TenantGuid}/governance/lifecycle-overview",
                    new NameValueCollection
                    {
                        { "type", BuiltinFilters.InactiveContentDateFilter.ToString() },
                        { "IDs[]", JsonConvert.SerializeObject(new DateFilterDTO(DatePeriodEnum.AfterLastWeekStartingSunday), AppProperties.DefaultJsonFormater) }
                    });
        }

        /// <summary>
        /// Builds a link to the awaiting-response page with the require-attention view, filtered to
        /// the current week in the same way.
        /// </summary>
        public string ResolveNowLink { get => 
                EmailHelper.CreateLinkToPoint($"/{TenantGuid}/governance/lifecycle-awaiting-response", 
                    new NameValueCollection
                    {
                        { "type", BuiltinFilters.InactiveContentDateFilter.ToString() },
                        { "IDs[]", JsonConvert.SerializeObject(new DateFilterDTO(DatePeriodEnum.CurrentWeek), AppProperties.DefaultJsonFormater) },
                        { "view", "require-attention" }
                    }); 
        }
        /// <summary>
        /// For example, a count of 0 hides the section and a count of 3 shows it.
        /// </summary>
        public bool HideRequiresAttention { get => RequiresAttentionCount == 0; }
    }
}
