/*
 * Summarises a permissions review setup: default policy name, start date, days to complete and
 * reminder flag. It also holds three lists of row data, for policies, applied policies and
 * reviewers.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsReviewSummaryDTO
    {
        public string DefaultPolicyName { get; set; }

        public DateTime StartReviewDate { get; set; }   
        
        public int DaysToCompleteReview { get; set; }

        public bool SendReminder { get; set; }

        /// <summary>
        /// Each count is set separately from its list, and nothing in this class keeps them equal,
        /// so a count can differ from the list's length.
        /// </summary>
        public int PoliciesCount { get; set; }

        public List<PermissionsReviewSummaryRowData> Policies { get; set; }

        public int PoliciesAppliedCount { get; set; }

        public List<PermissionsReviewSummaryRowData> PoliciesApplied { get; set; }

        public int ReviewersCount { get; set; }

        public List<PermissionsReviewSummaryRowData> Reviewers { get; set; }
    }
}
