using System.Collections.Generic;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Alerts.Filters
{
    /// <summary>
    /// Filters audit data by one advanced filter of an alert.
    /// </summary>
    public interface IAlertFilterHandler<TAuditData> where TAuditData : AuditData
    {
        IEnumerable<TAuditData> Filter(IEnumerable<TAuditData> originalData, object filterSelection);
    }
}
