/*
 * Holds optional per-filter display settings, marked for TypeScript generation; each property is
 * nullable and stays null unless a caller sets it.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Interfaces.Reports;


namespace MivaVex.SecurityManager.Business.Filters.Utilities
{
    [TypeScript]
    public class FilterSettingsProperties
    {
        [TypeScriptIsNullable]
        public bool? IsMultiSelect { get; set; }
        [TypeScriptIsNullable]
        public bool? IsHidden { get; set; }
        [TypeScriptIsNullable]
        public ManagementConfigurationOperationTypeEnum? AuditActivityCategory { get; set; }
        /// <summary>
        /// Uses the same enum as ContentLevelDisplayFilter to hold a content level limit.
        /// </summary>
        [TypeScriptIsNullable]
        public ContentLevelDisplayEnum? MaxContentLevel { get; set; }
        /// <summary>
        /// As a nullable bool, this value has three states: true, false and not set.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? DisableAllFilterSelectionMode { get; set; }


    }





}
