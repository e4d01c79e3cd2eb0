/*
 * Data holder pairing a tenant GUID with a client app id string, marked for TypeScript generation.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Application.DTOs
{
    [TypeScript]
    public class ClientAppConnectionInfo
    {
        public Guid TenantGuid { get; set; }
        public string ClientAppId { get; set; }
    }
}
