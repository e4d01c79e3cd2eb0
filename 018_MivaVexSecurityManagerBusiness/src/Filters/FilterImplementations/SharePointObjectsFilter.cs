/*
 * Declares the SharePoint objects filter, which loads an empty option list and is sent to the
 * stored procedure as SharePointObjectID.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using MivaVex.SecurityManager.Base.Interfaces.Reports;

namespace MivaVex.SecurityManager.Business.Filters.FilterImplementations
{
    public class SharePointObjectsFilter : FilterBase
    {
        public override Guid Id { get => BuiltinFilters.SharePointObjectsFilter; }
        public override string Name { get => "SharePoint objects"; }
        public override Guid? ParentId => null;
        /// <summary>
        /// Completes with an empty ArrayList, so there are no options to enumerate.
        /// </summary>
        public override async Task<IEnumerable> LoadData(IFilters filterValues = null)
        {
            return new ArrayList();
        }

        public override string StoredProcedureParameterName => "SharePointObjectID";
        public override int Ordinal => 100;
    }
}
