/*
 * Audit row shape: a numeric row id, a string id, a creation time and a string-keyed map of extra
 * field values.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.Interfaces.Audit
{
    public interface IAuditRow
    {
        int RowId { get; set; }
        string Id { get; set; }
        DateTime CreationTime { get; set; }
        Dictionary<string, object> Fields { get; set; }
    }
}
