/*
 * Grid view model that extends the action overview row with the per-user action details recorded
 * for one action.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Actions
{
    [TypeScript]
    public class ActionDetailsViewModel : ActionOverviewViewModel
    {
        public IEnumerable<UserActionDetail> UserActionDetails { get; set; }
    }
}
