/*
 * Overview section of a Teams dashboard: top teams and channels as grid rows, messages per
 * weekday, and a count of inactive teams.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsDashboardGeneralOverviewViewModel
    {
        public List<TeamsActivityViewModel> TopTeams { get; set; }
        public List<ChannelActivityViewModel> TopChannels { get; set; }
        public SiteVisitsWeeklyDistributionViewModel MessagesByWeekDay { get; set; }
        public int InactiveTeamsCount { get; set; }
    }
}
