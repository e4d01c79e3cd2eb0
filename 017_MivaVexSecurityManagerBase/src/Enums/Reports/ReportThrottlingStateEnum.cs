/*
 * Throttling bits, one per power of two from 1 to 32, which can be combined; for example
 * Principals | Groups = 6, and NotThrottled, like None, is 0.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    [TypeScript]
    [Flags]
    public enum ReportThrottlingStateEnum
    {
        None                        = 0,
        SiteCollections             = 1,
        Principals                  = 2,
        Groups                      = 4,
        MaximumSizeLimitReached = 8,
        RowsInReportUI              = 16,
        TeamsChatActivity           = 32,

        // Names other parts use for the members above: each stands for the same value.
        NotThrottled = None,
        /// <summary>
        /// Each alias equals a single bit, so HasFlag(PrincipalFilterChanged) tests the same bit as
        /// HasFlag(Principals).
        /// </summary>
        PrincipalFilterChanged = Principals,
        SecurityGroupFilterChanged = Groups,
        SiteCollectionFilterChanged = SiteCollections,
        MaxPreviewRowsNumber = RowsInReportUI,
        TeamsActivityAccessDenied = TeamsChatActivity
    }
}
