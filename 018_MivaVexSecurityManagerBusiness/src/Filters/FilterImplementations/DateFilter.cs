/*
 * Declares the date-period filter, which loads no options and, for export, prints the From and To
 * values of the first selected DateFilterDTO.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using System.Linq;


namespace MivaVex.SecurityManager.Business.Filters.FilterImplementations
{
    public class DateFilter : FilterBase
    {
        public override Guid Id { get => BuiltinFilters.DateFilter; }
        public override string Name { get => "Date Period"; }
        public override Guid? ParentId => null;
        /// <summary>
        /// Completes with null because the date range is entered directly and not picked from
        /// loaded options.
        /// </summary>
        public override async Task<IEnumerable> LoadData(IFilters filterValues = null)
        {
            return null;
        }

        /// <summary>
        /// Ordinal 1 is lower than the 100 and 200 used by the other filters here.
        /// </summary>
        public override int Ordinal => 1;

        public override string StoredProcedureParameterName => string.Empty;


        public override string GetFilterExportDetails(IFilters filterValues = null)
        {
            // A null filterValues or an empty selection both give null through the
            // null-conditional and FirstOrDefault.
            var selectedDateRange = filterValues?.GetFilterValue<DateFilterDTO>(Id).FirstOrDefault();
            if (selectedDateRange == null) return null;
            // Both DateTime values use their default string form, so the format follows the
            // current culture.
            return $"{Name}: {selectedDateRange.From} - {selectedDateRange.To}";
        }
    }
}
