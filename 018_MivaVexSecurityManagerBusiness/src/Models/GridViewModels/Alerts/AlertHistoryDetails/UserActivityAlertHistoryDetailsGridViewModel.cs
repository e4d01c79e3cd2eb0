/*
 * Alert history row for user activity that adds nothing to the base columns and is tagged with the
 * TypeScript attribute.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    [TypeScript]
    public class UserActivityAlertHistoryDetailsGridViewModel : AlertHistoryDetailsGridViewModelBase
    {
    }
}
