using System;

namespace MivaVex.SecurityManager.WorkerUtils.Database.Common
{
    /// <summary>
    /// Stored service credential linked to a tenant; no secret value is loaded.
    /// </summary>
    public class AuthorizationCredentials
    {
        /// <summary>
        /// Spid 
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Tenantguid that credential is connected to
        /// </summary>
        public Guid TenantGuid { get; set; }

        /// <summary>
        /// Username of credential
        /// </summary>
        public string UserName { get; set; }
    }
}
