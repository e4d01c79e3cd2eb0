using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    /// <summary>
    /// Input for a row search.
    /// </summary>
    public class AuditRowQueryInput
    {
        /// <summary>
        /// The audit query used for searching rows
        /// </summary>
        public BaseQueryableProperties Query { get; set; }
        /// <summary>
        /// Max number of reporting rows included in the resulting dataset (Eg. audit events to show in the audit search detail)
        /// </summary>
        public int? MaxNumberOfRowsInResultSet { get; set; }
    }

    
}
