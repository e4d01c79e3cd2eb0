/*
 * Values are implicit, None 0, Reviewing 1 and NotReviewing 2, so inserting a member before the
 * end renumbers the ones after it.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public enum ReviewingStatusEnum  // Used as a filter in Permissions tree-view
    {
        [Description("")]
        None = 0,
        [Description("Reviewing")]
        Reviewing,
        [Description("Not Reviewing")]
        NotReviewing
    }
}
