using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using Newtonsoft.Json;
using System;

namespace MivaVex.SecurityManager.Base.Reports
{
    /// <summary>
    /// Custom atribute for report column definition
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ColumnDefinition : Attribute, IComparable<ColumnDefinition>
    {
        /// <summary>
        /// A value of -1 means no width is set for the column.
        /// </summary>
        public int Width { get; set; } = -1;

        /// <summary>
        /// Sort key for the on-screen column order, used by CompareTo. The default is 100, so
        /// columns without a position sort after lower explicit values.
        /// </summary>
        public int Position { get; set; }

        public string HeaderText { get; set; }

        public string EmptyValueText { get; set; }

        public bool IsGroupable { get; set; }

        /// <summary>
        /// A value of -1 means the column has no group index.
        /// </summary>
        public int GroupIndex { get; set; }

        /// <summary>
        /// If column is visible in report export
        /// </summary>
        [TypeScriptIgnore, JsonIgnore]
        public bool IsPrintable { get; set; }

        /// <summary>
        /// What type of report export is column visible for
        /// </summary>
        [TypeScriptIgnore, JsonIgnore]
        public ExportFormatTypeEnum PrintableFormatType { get; set; }

        /// <summary>
        /// Columns position in report export, by default is value of Position parameter
        /// </summary>
        [TypeScriptIgnore, JsonIgnore]
        public int ExportPosition
        {
            // Falls back to Position until a value is set. Once set, later changes to Position no
            // longer affect the export order.
            get { return _exportPosition ?? Position; }
            set { _exportPosition = value; }
        }
        private int? _exportPosition = null;

        /// <summary>
        /// Headers text of columns in report export, by default is value of HeaderText parameter
        /// </summary>
        [TypeScriptIgnore, JsonIgnore]
        public virtual string ExportHeaderText
        {
            // Falls back to HeaderText while unset. Setting it to null restores the fallback.
            get { return _exportHeaderText ?? HeaderText; }
            set { _exportHeaderText = value; }
        }
        private string _exportHeaderText = null;

        /// <summary>
        /// Columns visible value in report export
        /// </summary>
        [TypeScriptIgnore, JsonIgnore]
        public ExportValueTypeEnum ExportDisplayValue { get; set; }

        /// <summary>
        /// Identifying property indicating whether the column is visible on report page
        /// </summary>
        public bool IsAvailableOnReport { get; set; }

        /// <summary>
        /// Defaults to true in the constructor, like the other visibility flags.
        /// </summary>
        public bool IsVisibleByDefault { get; set; }

        public bool HasIcon { get; set; }

        public string Tooltip { get; set; }

        /// <summary>
        /// List-column flags default to off; subclasses such as ApplyPolicyOnSite switch them on.
        /// </summary>
        public bool IsListColumn { get; set; } = false;

        public bool IsCustomListColumn { get; set; } = false;

        public bool HasListCustomTooltip { get; set; } = false;

        /// <summary>
        /// Only subclasses and this assembly can assign this property directly; others must use
        /// SetDisplayValue.
        /// </summary>
        public string DisplayValue { get; protected internal set; }

        public void SetDisplayValue(string valueMemberName)
        {
            this.DisplayValue = valueMemberName;
        }

        /// <summary>
        /// Names the data member that holds the cell value, for example "DatabaseId" on drill
        /// columns.
        /// </summary>
        public string DataField { get; protected internal set; }

        public void SetDataField(string dataMemberName)
        {
            this.DataField = dataMemberName;
        }

        /// <summary>
        /// Only subclass constructors choose the format, so a plain ColumnDefinition keeps the
        /// enum's default value.
        /// </summary>
        public FormatTypeEnum FormatType { get; protected internal set; }

        public EntityTypeEnum DrillToLinkedType { get; protected internal set; }

        public string DrillToLinkedTypeDataField { get; protected internal set; }

        /// <summary>
        /// Null means no explicit choice about summarizing the column.
        /// </summary>
        public bool? ShouldSummarize { get; set; }

        /// <summary>
        /// A value of -1 means no minimum width.
        /// </summary>
        public int MinWidth { get; set; } = -1;

        public bool WithExtras { get; set; } = false;

        /// <summary>
        /// Defaults make a column visible, printable in every export format, groupable and shown
        /// with an icon.
        /// </summary>
        public ColumnDefinition()
        {
            this.ExportDisplayValue = ExportValueTypeEnum.DisplayValue;
            this.IsVisibleByDefault = true;
            this.IsAvailableOnReport = true;
            this.IsPrintable = true;
            this.PrintableFormatType = ExportFormatTypeEnum.All;
            this.Position = 100;
            this.IsGroupable = true;
            this.GroupIndex = -1;
            this.HasIcon = true;
        }

        /// <summary>
        /// Orders columns by Position only. A null column sorts first, because every instance
        /// compares greater than null.
        /// </summary>
        public int CompareTo(ColumnDefinition column)
        {
            if (column == null)
            {
                return 1;
            }

            return this.Position.CompareTo(column.Position);
        }
    }
}
