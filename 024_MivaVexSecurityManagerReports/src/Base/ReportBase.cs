/*
 * Gives every report a shared lifecycle. The non-generic base reads the report's type and tags
 * from its ReportDescriptorAttribute when it is constructed, and keeps a registry of filter
 * settings and a throttling flag set. The generic base runs LoadReportData in a fixed order: store
 * the filters, security context and token; resolve the currency sign; ask the pre-load state hook;
 * check the ReportSecurityAttribute permissions; run the subclass's data hook; build column
 * definitions from the view model's properties; then set the result state according to the control
 * type. The two-argument variant fills the additional data with null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Validation;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Validation;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Base
{
    public abstract class ReportBase
    {
        public ReportTypeEnum ReportType { get; protected set; }
        public ReportTagEnum[] Tags { get; set; }
        public ReportBaseSettings ReportSettings { get; protected set; }
        public List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition> ReportColumnDefinitions { get; protected set; }
        public ReportStateEnum ReportState { get; protected set; }
        public ReportThrottlingStateEnum ThrottlingState { get; private set; }

        private readonly Dictionary<Guid, FilterSettings> _filters;

        /// <summary>
        /// ORs the flag into ThrottlingState, so repeated calls add flags together; nothing in
        /// these classes clears them.
        /// </summary>
        protected void markAsThrottled(ReportThrottlingStateEnum throttlingState)
        {
            this.ThrottlingState |= throttlingState;
        }

        /// <summary>
        /// Returns the registry dictionary itself, so changes a caller makes are seen by the
        /// report.
        /// </summary>
        public Dictionary<Guid, FilterSettings> GetFilterSettings()
        {
            return _filters;
        }

        public abstract object GetGeneratedReportData();

        public abstract object GetAdditionalReportData();

        protected ReportBase()
        {
            // TreeList is the default, so setReportStateAfterLoad applies the tree rules unless a
            // subclass replaces ReportSettings.
            ReportSettings = new ReportBaseSettings(ReportControlTypeEnum.TreeList);
            ReportColumnDefinitions = new List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition>();
            ReportState = ReportStateEnum.NoError;
            _filters = new Dictionary<Guid, FilterSettings>();

            // The lookup uses inherit false, so each concrete report class must carry
            // ReportDescriptorAttribute itself. Without it, FirstOrDefault yields null and the
            // next line throws.
            var attribute = (ReportDescriptorAttribute)GetType().GetCustomAttributes(typeof(ReportDescriptorAttribute), false).FirstOrDefault();

            ReportType = attribute.ReportType;
            Tags = attribute.ReportTags;
        }

        protected void registerFilter(Guid filterId)
        {
            registerFilter(filterId, new FilterSettings());
        }

        protected void registerFilter(Guid filterId, FilterSettings filterSettings)
        {
            // Uses indexer assignment, so registering an id a second time replaces its earlier
            // settings without throwing.
            _filters[filterId] = filterSettings;
        }

        public abstract Task LoadReportData(IFilters filters, IPointSecurityContext securityContext, CancellationToken cancellationToken);
    }

    public abstract class ReportBase<TViewModel, TReportData> : ReportBase<TViewModel, TReportData, object>
        where TViewModel : class
    {
        protected ReportBase(ITenantRepository tenantRepository) : base(tenantRepository)
        {
        }


        /// <summary>
        /// Sealed so that two-argument reports implement only loadDataInternal; the additional data
        /// is always null.
        /// </summary>
        protected sealed override async Task<(TReportData, object)> loadDataAndAdditionalDataInternal()
        {
            var generatedData = await loadDataInternal();
            return (generatedData, null);
        }

        protected abstract Task<TReportData> loadDataInternal();

    }

    public abstract class ReportBase<TViewModel, TReportData, TAdditionalData> : ReportBase, IReport
        where TViewModel : class
    {
        protected abstract Task<(TReportData, TAdditionalData)> loadDataAndAdditionalDataInternal();

        protected IFilters _currentFilters { get; private set; }
        protected ITenantRepository _tenantRepository { get; }
        protected IPointSecurityContext _securityContext { get; private set; }
        protected CancellationToken _cancellationToken { get; private set; }
        protected String _currencySign { get; private set; }
        /// <summary>
        /// The connection string is read from AppProperties on the first access to Value and is
        /// then kept for this instance.
        /// </summary>
        protected Lazy<String> _connectionString = new Lazy<string>(() => { return AppProperties.ConnectionString; });

        protected ReportBase(ITenantRepository tenantRepository)
        {
            this._tenantRepository = tenantRepository;
        }

        public async override Task LoadReportData(IFilters filters, IPointSecurityContext securityContext, CancellationToken cancellationToken)
        {
            // The filters and security context must be stored first, because canUserGenerateReport
            // reads both.
            _currentFilters = setFilterValues(filters);
            _securityContext = securityContext;
            _cancellationToken = cancellationToken;

            CurrencyCodeEnum baseCurrency = (CurrencyCodeEnum)OptionsRepositoryObsolete.GetOption_Integer(OptionIDEnum.CurrencyCode);
            // Compares the name of the configured currency enum with the ISO currency symbol of
            // each specific culture's region and takes the first match's symbol, falling back to
            // "$". For example, an enum name of "EUR" takes its symbol from the first region whose
            // ISOCurrencySymbol is "EUR". This must run before column generation, which stamps the
            // sign onto currency columns.
            _currencySign = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(x => new RegionInfo(x.Name)).FirstOrDefault(r => r.ISOCurrencySymbol == baseCurrency.ToString())?.CurrencySymbol ?? "$";

            validateReportConfiguration();

            // Any state other than NoError returned by the pre-load hook ends the load here: no
            // data is loaded, columns are not rebuilt, and the after-load state is not computed.
            ReportState = setReportStateBeforeLoad();
            if (ReportState != ReportStateEnum.NoError)
                return;

            // When permission is denied, GeneratedData stays at its default value, but columns are
            // still built and the after-load check then decides the state from that empty data.
            if (canUserGenerateReport() == true)
            {
                (GeneratedData, AdditionalData) = await loadDataAndAdditionalDataInternal();
            }

            ReportColumnDefinitions = this.generateReportColumnDefinitions();

            ReportState = setReportStateAfterLoad();
        }

        /// <summary>
        /// Reports without ReportSecurityAttribute are open to everyone. Otherwise the tenant is
        /// the first Int32 value of the tenants filter, or 0 when it has none, and that tenant's
        /// role permissions are passed to the attribute.
        /// </summary>
        protected Boolean canUserGenerateReport()
        {
            var reportSecurityAttribute = (ReportSecurityAttribute)this.GetType().GetCustomAttributes(typeof(ReportSecurityAttribute), false).FirstOrDefault();
            if (reportSecurityAttribute == null)
                return true;

            var tenantId = _currentFilters.GetFilterValue<Int32>(BuiltinFilters.TenantsFilter, false).FirstOrDefault();
            PointUserPermissionsBase permissions = _securityContext.GetBasePermissions(tenantId);

            return reportSecurityAttribute.CanAccessReport(permissions.PointRolePermissions);
        }

        public override object GetGeneratedReportData()
        {
            return GeneratedData;
        }

        public override object GetAdditionalReportData()
        {
            return AdditionalData;
        }

        protected TReportData GeneratedData { get; set; }
        protected TAdditionalData AdditionalData { get; set; }

        protected virtual IFilters setFilterValues(IFilters originalFilters)
        {
            return originalFilters;
        }

        protected virtual ReportStateEnum setReportStateBeforeLoad()
        {
            return this.ReportState;
        }

        protected virtual ReportStateEnum setReportStateAfterLoad()
        {
            // Grid and QuickGrid share the enumerable check. Chart and any other value keep the
            // current state unchanged.
            switch (this.ReportSettings.ControlType)
            {
                case ReportControlTypeEnum.TreeList:
                    return setTreeReportStateAfterLoad();
                case ReportControlTypeEnum.Grid:
                case ReportControlTypeEnum.QuickGrid:
                    return setQuickGridReportStateAfterLoad();
                case ReportControlTypeEnum.Custom:
                    return setCustomReportStateAfterLoad();
                case ReportControlTypeEnum.Chart:
                default:
                    return this.ReportState;
            }
        }

        /// <summary>
        /// Any earlier error is kept. Data counts as present only when it is a TreeListData with at
        /// least one child. Otherwise the IsAsRecursiveTable tag chooses ParentGeneratedDataNoData
        /// over GeneratedDataNoData; null Tags counts as untagged because of the "!= true"
        /// comparison.
        /// </summary>
        private ReportStateEnum setTreeReportStateAfterLoad()
        {
            if (this.ReportState != ReportStateEnum.NoError)
                return this.ReportState;

            if (this.GeneratedData is null)
            {
                if (Tags?.Contains(ReportTagEnum.IsAsRecursiveTable) != true)
                    return ReportStateEnum.GeneratedDataNoData;

                return ReportStateEnum.ParentGeneratedDataNoData;
            }

            Type generatedDataType = GeneratedData.GetType();

            if (typeof(TreeListData).IsAssignableFrom(generatedDataType))
                if ((this.GeneratedData as TreeListData)?.Children?.Count > 0)
                    return ReportStateEnum.NoError;

            if (Tags?.Contains(ReportTagEnum.IsAsRecursiveTable) != true)
                return ReportStateEnum.GeneratedDataNoData;

            return ReportStateEnum.ParentGeneratedDataNoData;
        }

        /// <summary>
        /// Only null data is treated as empty here; any non-null object keeps the current state.
        /// </summary>
        private ReportStateEnum setCustomReportStateAfterLoad()
        {
            if (this.ReportState != ReportStateEnum.NoError)
                return this.ReportState;

            if (this.GeneratedData is null)
                return ReportStateEnum.GeneratedDataNoData;

            return this.ReportState;
        }

        /// <summary>
        /// Data of any type other than IEnumerable&lt;TViewModel&gt; fails this cast and is treated
        /// the same as an empty sequence.
        /// </summary>
        private ReportStateEnum setQuickGridReportStateAfterLoad()
        {
            var enumerableGeneratedData = this.GeneratedData as IEnumerable<TViewModel>;

            if (this.ReportState != ReportStateEnum.NoError)
                return this.ReportState;

            if (enumerableGeneratedData is not null && enumerableGeneratedData.Any())
                return ReportStateEnum.NoError;

            if (Tags?.Contains(ReportTagEnum.IsAsRecursiveTable) != true)
                return ReportStateEnum.GeneratedDataNoData;

            return ReportStateEnum.ParentGeneratedDataNoData;
        }

        private void validateReportConfiguration()
        {
        }

        /// <summary>
        /// Reads the properties of dataType, or of TViewModel when dataType is null. If any
        /// property carries a ColumnDefinition attribute, only the decorated properties are
        /// returned, sorted by Position, and undecorated ones are dropped. If none carries one,
        /// each property gets a plain definition in the order GetProperties returns them. Example:
        /// A (Position 2), B (no attribute) and C (Position 1) yield [C, A].
        /// </summary>
        protected virtual List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            Boolean containsManualColumnDefinitionDecorations = false;

            var rearrangedColumns = new List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition>();
            var manualColumns = new List<MivaVex.SecurityManager.Base.Reports.ColumnDefinition>();

            PropertyInfo[] props = (dataType != null ? dataType : typeof(TViewModel)).GetProperties();

            foreach (PropertyInfo prop in props)
            {
                // Matches ColumnDefinition itself or any subclass, such as
                // CurrencyColumnDefinition, and takes the first match on the property.
                var colDef = prop.GetCustomAttributes(true).Where(row => row.GetType().IsSubclassOf(typeof(MivaVex.SecurityManager.Base.Reports.ColumnDefinition)) || row.GetType() == typeof(MivaVex.SecurityManager.Base.Reports.ColumnDefinition)).FirstOrDefault() as MivaVex.SecurityManager.Base.Reports.ColumnDefinition;
                if (colDef is null)
                {
                    var newColumnDefinition = new MivaVex.SecurityManager.Base.Reports.ColumnDefinition();
                    populateGenericColumnDefinitonValues(newColumnDefinition, prop.Name);

                    manualColumns.Add(newColumnDefinition);
                    continue;
                }

                containsManualColumnDefinitionDecorations = true;

                this.populateGenericColumnDefinitonValues(colDef, prop.Name);

                rearrangedColumns.Add(colDef);
            }

            if (containsManualColumnDefinitionDecorations)
            {
                return rearrangedColumns.OrderBy(x => x.Position).ToList();
            }

            return manualColumns;
        }

        /// <summary>
        /// Fills in the defaults on an existing definition. The header is set before the currency
        /// step because ExportHeaderText is built from it. For example, the header "Total Cost"
        /// with a CurrencySign of "$" gives "Total Cost [$]".
        /// </summary>
        protected void populateGenericColumnDefinitonValues(MivaVex.SecurityManager.Base.Reports.ColumnDefinition columnDefinition, string propName)
        {
            // Set Header Text if not already defined
            if (columnDefinition.HeaderText == null)
                columnDefinition.HeaderText = propName.SplitByCase();

            if (columnDefinition is CurrencyColumnDefinition currencyColumnDefinition)
            {
                currencyColumnDefinition.SetCurrencySign(this._currencySign);
                currencyColumnDefinition.ExportHeaderText = currencyColumnDefinition.HeaderText + " [" + currencyColumnDefinition.CurrencySign + "]";
            }

            // An explicit DataField is kept but still passed through FirstCharToLower. Without
            // one, the property name is used instead.
            if (columnDefinition.DataField == null)
                columnDefinition.SetDataField(propName.FirstCharToLower());
            else
                columnDefinition.SetDataField(columnDefinition.DataField.FirstCharToLower());

            // DisplayValue always comes from the property name, even when DataField was set
            // explicitly to something else.
            columnDefinition.SetDisplayValue(propName.FirstCharToLower());
        }
    }
}
