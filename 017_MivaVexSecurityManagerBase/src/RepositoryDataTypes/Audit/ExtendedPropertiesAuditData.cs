/*
 * Audit record that keeps extended properties as raw text. IsSuccess is true when ResultStatus is
 * empty or "Success" in any case, so "Failed" gives false.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class ExtendedPropertiesAuditData : AuditData
    {
        public string ExtendedProperties { get; set; }
        public string ResultStatus { get; set; }
        public bool IsSuccess => string.IsNullOrEmpty(ResultStatus) || string.Compare(ResultStatus, "Success", StringComparison.OrdinalIgnoreCase) == 0;
    }
}
