/*
 * Pairs a tenant's integer id with its GUID identifier.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class TenantGuidKeyPair
    {
        public int TenantId { get; set; }

        public Guid Identifier { get; set; }
    }
}
