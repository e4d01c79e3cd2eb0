/*
 * Declares the file, folder or site filter, which loads an empty option list and, for export,
 * prints the first selected string after the filter name.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections;
using MivaVex.SecurityManager.Base.Interfaces.Reports;

namespace MivaVex.SecurityManager.Business.Filters.FilterImplementations
{
    public class FileFolderSiteFilter : FilterBase
    {
        public override Guid Id { get => BuiltinFilters.FileFolderSiteFilter; }
        public override string Name { get => "File, folder or site"; }
        public override Guid? ParentId => null;
        /// <summary>
        /// Completes with an empty ArrayList rather than null, so callers can enumerate the result
        /// directly.
        /// </summary>
        public override async Task<IEnumerable> LoadData(IFilters filterValues = null)
        {
            return new ArrayList();
        }
        public override string StoredProcedureParameterName => string.Empty;
        public override int Ordinal => 100;


        public override string GetFilterExportDetails(IFilters filterValues = null)
        {
            // Null filterValues or no selected string gives null; an empty string still yields
            // "File, folder or site: ".
            var selectOption = filterValues?.GetFilterValue<string>(Id).FirstOrDefault();
            if (selectOption == null) return null;
            return $"{Name}: {selectOption}";
        }
    }
}
