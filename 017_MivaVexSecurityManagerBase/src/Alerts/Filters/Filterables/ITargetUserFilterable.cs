/*
 * Lets alert filters match an item by the affected user's name and user type.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Base.Alerts.Filters.Filterables
{
    public interface ITargetUserFilterable
    {
        string TargetUser { get; }

        AuditEventUserTypeEnum TargetUserType { get; }
    }
}
