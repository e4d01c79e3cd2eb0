/*
 * Supplies the actor side of a user filter: both selector overrides read the actor user name and
 * actor user type from audit data that implements IActorUserFilterable. Any other audit data type
 * makes them throw ArgumentOutOfRangeException, so this handler must only receive records that
 * carry an actor user. The alert context is passed straight to the base handler.
 */
using System;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.Filters.Handlers
{
    public class ActorUserFilterHandler : UserFilterHandlerBase
    {
        public ActorUserFilterHandler(IAlertContext alertContext) : base(alertContext)
        {
        }

        protected override string userNameSelector(AuditData auditData)
        {
            if (auditData is IActorUserFilterable filterable)
            {
                return filterable.ActorUser;
            }

            throw new ArgumentOutOfRangeException(
                $"Specified audit data doesn't implement {nameof(IActorUserFilterable)}. Type of data: {auditData.GetType()}");
        }
        
        protected override Base.Enums.Alerts.AuditEventUserTypeEnum userTypeSelector(AuditData auditData)
        {
            if (auditData is IActorUserFilterable filterable)
            {
                return filterable.ActorUserType;
            }

            throw new ArgumentOutOfRangeException(
                $"Specified audit data doesn't implement {nameof(IActorUserFilterable)}. Type of data: {auditData.GetType()}");
        }
    }
}
