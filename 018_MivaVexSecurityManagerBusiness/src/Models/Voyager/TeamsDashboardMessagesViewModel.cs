/*
 * Top users by message count plus a totals row, both using the same per-user message shape.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsDashboardMessagesViewModel
    {
        public List<TeamsUserMessageCountsViewModel> TopUsers { get; set; }
        public TeamsUserMessageCountsViewModel Totals { get; set; }
    }
}
