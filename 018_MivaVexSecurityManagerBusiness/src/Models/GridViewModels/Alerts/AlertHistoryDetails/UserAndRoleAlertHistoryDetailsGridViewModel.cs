/*
 * Alert history row for users and roles, using only the base columns.
 */
namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts.AlertHistoryDetails
{
    public class UserAndRoleAlertHistoryDetailsGridViewModel : AlertHistoryDetailsGridViewModelBase
    {
    }
}
