/*
 * Adapts an untyped filter selection to a typed filter. A null selection returns the data
 * unchanged, a value of type TFilterValue goes to the abstract typed Filter overload, and any
 * other type throws ArgumentException. The second class fixes the audit data type to AuditData for
 * handlers that need only the value type.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Alerts.Filters
{
    public abstract class AlertFilterHandlerBase<TAuditData, TFilterValue> : IAlertFilterHandler<TAuditData> 
        where TAuditData : AuditData
    {
        public IEnumerable<TAuditData> Filter(IEnumerable<TAuditData> originalData, object filterSelection)
        {
            if (filterSelection is null)
            {
                return originalData;
            }

            if (filterSelection is TFilterValue typedFilter)
            {
                return Filter(originalData, typedFilter);
            }

            throw new ArgumentException($"Passed {nameof(filterSelection)} has to be of {nameof(TFilterValue)} type");
        }

        public abstract IEnumerable<TAuditData> Filter(IEnumerable<TAuditData> originalData, TFilterValue filterSelection);
    }

    public abstract class AlertFilterHandlerBase<TFilterValue> : AlertFilterHandlerBase<AuditData, TFilterValue>
    {
    }
}
