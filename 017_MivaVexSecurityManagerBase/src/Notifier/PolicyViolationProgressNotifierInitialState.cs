/*
 * Initial notifier state that adds a policy violation id, settable only in the constructor, to the
 * tenant, job type, origin URL and security context held by ProgressNotifierInitialState.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Base.Notifier
{
    public class PolicyViolationProgressNotifierInitialState : ProgressNotifierInitialState
    {
        public int PolicyViolationId { get; private set; }
        
        public PolicyViolationProgressNotifierInitialState(int tenantId, int policyViolationId, ProgressJobTypeEnum type, string originUrl, IPointSecurityContext pointSecurityContext) : base(tenantId, type, originUrl, pointSecurityContext)
        {
            PolicyViolationId = policyViolationId;
        }
    }
}
