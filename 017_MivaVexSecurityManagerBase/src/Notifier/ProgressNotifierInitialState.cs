/*
 * Starting data for a progress notifier: tenant id, job type and origin URL, which stay settable,
 * plus a security context fixed at construction.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Base.Notifier
{
    public class ProgressNotifierInitialState
    {
        public int TenantId { get; set; }
        public ProgressJobTypeEnum Type { get; set; }
        public string OriginUrl { get; set; }

        /// <summary>
        /// Get-only, so derived states such as the policy violation one must pass it through the
        /// base constructor.
        /// </summary>
        public IPointSecurityContext PointSecurityContext { get; }


        public ProgressNotifierInitialState(int tenantId, ProgressJobTypeEnum type, string originUrl, IPointSecurityContext pointSecurityContext)
        {
            TenantId = tenantId;
            Type = type;
            OriginUrl = originUrl;
            PointSecurityContext = pointSecurityContext;
        }
    }
}
