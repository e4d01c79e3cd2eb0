/*
 * Defines the shared pieces for report filters: a settings holder, a table of fixed Guid ids that
 * other classes use as filter keys, and an abstract filter model. FilterBase describes one filter
 * through its id, name, ordinal, position and value type, and produces its selectable entries
 * through LoadData. FilterEnumBase builds those entries from an enum type, turning each value into
 * a FilterValueEntry. A derived filter then only has to name its enum and, if needed, the values
 * to hide.
 */
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Filters.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using FI = MivaVex.SecurityManager.Base.Reports.FilterInformation;
using ENUMBASE=MivaVex.SecurityManager.Business.Filters.Enums;
namespace MivaVex.SecurityManager.Business.Filters
{
    /// <summary>
    /// Properties is assigned only in the constructor and its setter is private, so callers always
    /// get the object created there.
    /// </summary>
    [TypeScript]
    public class FilterSettings
    {
        public FilterSettings()
        {
            Properties = new FilterSettingsProperties();
        }

        public FilterSettingsProperties Properties { get; private set; }
    }

 

    /// <summary>
    /// Fixed ids that identify each filter; the selection dictionaries in Filters and
    /// FilterHashManager are keyed by these Guid values. Filters reads TenantsFilter to find the
    /// tenant id, and treats PrincipalsFilter, SecurityGroupsFilter and SiteCollectionsFilter as
    /// the only throttled filters. Changing an id changes the keys in the JSON that
    /// FilterHashManager hashes and stores.
    /// </summary>
    public static class BuiltinFilters
    {
        public static Guid TenantsFilter = new Guid("81e69f43-93d3-4f0e-8715-99c678d5fa85");
        public static Guid SiteCollectionsFilter = new Guid("010e8c8a-f7da-416c-b342-f28c183f5c8b");
        public static Guid GroupsFilter = new Guid("2b4bd70a-7417-432a-b950-a1a31337b42f");
        public static Guid SecurityGroupsFilter = new Guid("321a55f3-6f7b-412a-967a-d11fa4168a37");
        public static Guid SharePointObjectsFilter = new Guid("1ff54dc0-8dc7-4395-9c93-1d02d691b979");
        public static Guid UniquePermissionSelectionFilter = new Guid("bdb98b32-b36a-42b5-b7e7-32ca206183fe");
        public static Guid SharingLinksTypeFilter = new Guid("1740a1fc-f155-4e72-a3e4-40153c5b8264");
        public static Guid ContentLevelDisplayFilter = new Guid("50c15eb6-262c-48ee-b554-069856b7dae6");
        public static Guid PublicTeamsAccessFilter = new Guid("0d80559d-bf40-4029-9b8b-0f5c5af8e800");
        public static Guid PrincipalsFilter = new Guid("b32a94e2-4908-486f-a332-5e36ac630a4d");
        public static Guid LicenseStatusSimpleFilter = new Guid("89549c1b-e9dc-49a7-9e2c-86606295525a");
        public static Guid SignInStatusFilter = new Guid("135b6fbe-3d0d-49cf-b967-01120cbd6370");
        public static Guid UserSelectionFilter = new Guid("30faf657-276b-4d6a-9fe8-c1b62f52c810");
        public static Guid AuditUserSelectionFilter = new Guid("305e7532-4cea-4971-bdfe-356536de7d4a");
        public static Guid AlertActorUserSelectionFilter = new Guid("3c0f8b2a-b72f-4b9d-88fc-04224323681c");
        public static Guid AlertTargetUserSelectionFilter = new Guid("508bd9bf-0031-44c6-9d1c-8a9fdddc9d7d");
        public static Guid AlertIpRangeFilter = new Guid("f57be182-a7dc-4129-bb5a-a0a492184266");
        public static Guid AlertSharingTypeFilter = new Guid("9b132426-320d-4a40-afa5-2f804ec2fca3");
        public static Guid AlertTeamSettingsFilter = new Guid("f5f41f77-39f2-4ba6-8159-03f5397e69d5");
        public static Guid EveryoneGroupsTypeFilter = new Guid("ffe5d8ca-32c4-4a34-bf45-133cfcb39ddf");
        public static Guid AlertHistoryIdFilter = new Guid("62912ec6-2e25-4829-a575-e6dea57ccbd2");
        public static Guid AuditActionsFilter = new Guid("988cf6ac-4acb-4cf0-8e00-1c4f5b5a6888");
        public static Guid DateFilter = new Guid("fbd7b61f-621f-4142-8bcd-d772c313c1de");
        public static Guid ActivitySitesFilter = new Guid("64629591-3e65-4ada-8890-bd713664c151");
        public static Guid PrivilegedAccessTypeFilter = new Guid("2fe13835-af72-41d9-b70b-c5f4682a3594");
        public static Guid SecurityGroupMembersVisibilityFilter = new Guid("ec99ec1a-9311-4c56-aef5-ba950adbcb9b");
        public static Guid TaskFilter = new Guid("93172104-8c3f-4ff6-b77c-358edb6689de");
        public static Guid PermissionsReviewFilter = new Guid("3627880e-5750-466b-8e67-f771f94d478e");
        public static Guid PolicyViolationFilter = new Guid("63b031fd-5476-4b9b-a33b-f47f8f9fd90e");
        public static Guid PolicyTypeFilter = new Guid("43330987-c205-45db-bf4e-c629334644bd");
        public static Guid InactiveContentDateFilter = new Guid("215db7ab-9c26-4f5d-a61f-e797887ac6cd");
        public static Guid ExchangeMailbox = new Guid("5a60b14d-2068-4a83-a3bd-5cd2ab1b9316");
        public static Guid ExportReportView = new Guid("d854cda6-850c-4d9d-992b-c52abdd2dbc7");
        public static Guid ExportModeFilter = new Guid("986dbd9e-a5d5-4caa-8375-1d45c9276369");
        public static System.Guid AnalyticsContentTypeFilter = new System.Guid("02931fde-ff7b-4a56-b92c-26c47a8b6027");
        public static System.Guid AnalyticsDateFilter = new System.Guid("bc9ab550-9981-4153-8857-3a44c16c30a6");
        public static System.Guid AnalyticsUserCollaborationTypeFilter = new System.Guid("81b271a7-0b1b-4109-b8d4-0152ff9c9d38");
        public static System.Guid AnalyticsDepartmentFilter = new System.Guid("2988b526-e04f-4f63-a6b9-5714f22520ab");
        public static System.Guid LicensesGroupByFilter = new System.Guid("2035431b-a8ef-420d-b085-b21a71fcbe8d");
        /// <summary>
        /// The attribute message points to UniquePermissionSelectionFilter as the id to use
        /// instead.
        /// </summary>
        [Obsolete("Koristit UniquePermissionSelectionFilter")]
        public static Guid StrictSecurableObjectsFilter = new Guid("4da58f33-2473-4dea-8321-6b3b5b0570ed");
        public static Guid SubsiteFilter = new Guid("5363d73c-672b-4037-bc02-a7f5baf2f9ae");
        public static Guid ListFilter = new Guid("01c47bf8-df83-45f4-beae-f87a4317cd94");
        public static Guid ListItemFilter = new Guid("c1f9de0d-6c1a-4f12-bdf5-d174a970f807");
        public static Guid SpObjectsSliderFilter = new Guid("4cd31b78-d552-424d-a391-8dca0300c53c");
        public static Guid FileFolderSiteFilter = new Guid("8ebc583a-7626-4621-8cde-1d33a9325e81");
        public static Guid AuditPushFilters = new Guid("bb00f44d-ef88-437e-bb9e-aab3efa3eb24");
        public static Guid TeamChannelFilter = new Guid("4adef8d9-cbb9-448d-806f-83ae3d91811f");
    }
    /// <summary>
    /// Abstract description of one filter. Derived classes supply identity, ordering and data. The
    /// virtual members give defaults: visible, standard position, int values and no export details.
    /// </summary>
    [Obsolete("Iskreno nekak mi se cini da na BE ova klasa nema vise neke pretjerane koristi. Jedino kaj je interesantno jest GetFilterExportDetails, al to mi je vise da bude metoda u novom exportu nego ovdje")]
    public abstract class FilterBase
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }

        [Obsolete("Ovo se realno koristilo samo sa snapshot filterom i tenant filterom koji su sad drugacije handlani")]
        public abstract Guid? ParentId { get; }
        /// <summary>
        /// Returns the entries the filter offers for selection. filterValues defaults to null, so
        /// implementations must handle being called without any current selections.
        /// </summary>
        public abstract Task<IEnumerable> LoadData(IFilters filterValues = null);

        public virtual bool IsVisible => true;

        public virtual ENUMBASE.FilterPositionEnum FilterPosition
        {
            get { return ENUMBASE.FilterPositionEnum.Standard; }
        }

        /// <summary>
        /// This is for console input to automatically select snapshot_id on selection. On UI, list for this filter will be populated via search, not loadData.
        /// </summary>
        [Obsolete]
        public virtual int LiveSnapshotId => -1;

        public abstract int Ordinal { get; }
        public abstract string StoredProcedureParameterName { get; }

        /// <summary>
        /// Type of a selected value; int unless a derived filter overrides it.
        /// </summary>
        public virtual System.Type FilterValueType => typeof(int);

        /// <summary>
        /// A filter that does not override this contributes null as its export details.
        /// </summary>
        public virtual string GetFilterExportDetails(IFilters filterValues = null)
        {
            return null;
        }
    }

    /// <summary>
    /// Turns an enum type T into a filter whose entries are that enum's values. The struct and
    /// IConvertible constraints also admit types such as int, so the constructor checks at runtime
    /// and throws ArgumentException for them, for example for FilterEnumBase&lt;int&gt;.
    /// </summary>
    [Obsolete("ovo ce se nalaziti na FE automatski izgenerirano")]
    public abstract class FilterEnumBase<T> : FilterBase where T : struct, IConvertible
    {
        /// <summary>
        /// Values left out of LoadData. It is empty by default, so every defined enum value is
        /// listed; derived classes override or fill it to hide values.
        /// </summary>
        protected virtual List<T> excludedValues { get; set; } = new List<T>();

        protected FilterEnumBase()
        {
            if (!typeof(T).IsEnum)
                throw new ArgumentException("FilterEnumBase can be used with enums only,");
        }

        public override async Task<IEnumerable> LoadData(IFilters filterValues = null)
        {
            // The work runs on a thread-pool task and ignores filterValues, so the entries depend
            // only on T and excludedValues.
            return await Task.Run(() =>
            {
                var result = new List<FilterValueEntry>();
                // Except returns distinct values, so enum names sharing one underlying number
                // yield a single entry. Excluding a value that the enum does not define has no
                // effect.
                foreach (var value in Enum.GetValues(typeof(T)).Cast<T>().Except(excludedValues))
                {
                    // Id is the enum name from ToString, not its number; for example, a member
                    // named Read gives Id "Read". Value is the text that GetDescription returns
                    // for that member.
                    result.Add(new FilterValueEntry() { Id = value.ToString(), Value = ((object)value as Enum).GetDescription() });
                }
                return result;
            });
        }
    }
}
