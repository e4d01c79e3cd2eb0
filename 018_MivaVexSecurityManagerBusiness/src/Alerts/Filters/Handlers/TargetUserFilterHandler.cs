/*
 * Applies the shared user filtering to the target user of an audit record. The two selectors read
 * the target user's name and type from ITargetUserFilterable.
 */
using System;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.Filters.Handlers
{
    /// <summary>
    /// Filters the target <see cref="AuditData"/> by user principals.
    /// </summary>
    public class TargetUserFilterHandler : UserFilterHandlerBase
    {
        public TargetUserFilterHandler(IAlertContext alertContext) : base(alertContext) { }

        /// <summary>
        /// Records not implementing ITargetUserFilterable throw ArgumentOutOfRangeException. With
        /// InternalUsers or ExternalUsers this happens inside Filter; with SpecificUsers or
        /// ExcludeUsers it happens only when the result is enumerated.
        /// </summary>
        protected override string userNameSelector(AuditData auditData)
        {
            if (auditData is ITargetUserFilterable targetUserFilterable)
            {
                return targetUserFilterable.TargetUser;
            }
            else
            {
                throw new ArgumentOutOfRangeException($"Specified audit data doesn't implement {nameof(ITargetUserFilterable)}. Type of data: {auditData.GetType()}");
            }
        }

        /// <summary>
        /// Called by the base only for records with a non-empty user name.
        /// </summary>
        protected override AuditEventUserTypeEnum userTypeSelector(AuditData auditData)
        {
            if (auditData is ITargetUserFilterable targetUserFilterable)
            {
                return targetUserFilterable.TargetUserType;
            }
            else
            {
                throw new ArgumentOutOfRangeException($"Specified audit data doesn't implement {nameof(ITargetUserFilterable)}. Type of data: {auditData.GetType()}");
            }
        }
    }
}
