/*
 * Declares the content-level enum filter, which is sent to the stored procedure as ScopeId, and
 * turns its first selected value into export text through that value's GetDescription.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using System.Linq;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Filters.FilterImplementations
{
    public class ContentLevelDisplayFilter : FilterEnumBase<ContentLevelDisplayEnum>
    {
        public override Guid Id { get => BuiltinFilters.ContentLevelDisplayFilter; }
        public override string Name => "Content Level";

        public override Guid? ParentId => null;

        public override string StoredProcedureParameterName => "ScopeId";
        public override Type FilterValueType => typeof(ContentLevelDisplayEnum);
        public override int Ordinal => 200;

        /// <summary>
        /// Returns null when there are no filter values or no valid selection; otherwise it returns
        /// "Content Level: " followed by the description.
        /// </summary>
        public override string GetFilterExportDetails(IFilters filterValues= null)
        {
           
            if (filterValues == null || !filterValues.GetFilterValue<ContentLevelDisplayEnum>(BuiltinFilters.ContentLevelDisplayFilter).HasValidSelection)
            {
                return null;
            }

            // The valid-selection check above is what keeps FirstOrDefault from falling back to
            // the enum's default value.
            var selectedValue = filterValues.GetFilterValue<ContentLevelDisplayEnum>(BuiltinFilters.ContentLevelDisplayFilter).FirstOrDefault();


            return $"{Name}: {selectedValue.GetDescription()}";
        }
    }
}
