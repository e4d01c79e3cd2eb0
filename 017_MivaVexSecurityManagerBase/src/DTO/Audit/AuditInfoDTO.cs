/*
 * Audit row data for IAuditRowInfoData: the audit item values, the tenant by both id and Guid, and
 * the kind of audit info.
 */
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Audit
{
    public class AuditInfoDTO : IAuditRowInfoData
    {
        public List<string> AuditItem { get; set; }

        public int TenantId { get; set; }

        public Guid TenantGuid { get; set; }

        public AuditInfoEnum AuditInfoType { get; set; }
    }
}
