/*
 * Lets alert filters match an item by the acting user's name and user type.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Base.Alerts.Filters.Filterables
{
    public interface IActorUserFilterable
    {
        string ActorUser { get; }

        AuditEventUserTypeEnum ActorUserType { get; }
    }
}
