/*
 * Settings for one management configuration property, plus two mappings that turn its own Index
 * and Type enums into the index field behaviour and field type enums.
 */
using System;

namespace MivaVex.SecurityManager.Base.Audit.Model
{
    public class ManagementConfigurationPropSettings
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public bool Store { get; set; }
        public ManagementConfigurationPropTypeEnum Type { get; set; }
        public ManagementConfigurationPropIndexEnum Index { get; set; }
        public int ReportType { get; set; }

        /// <summary>
        /// Keyword maps to Index, Standard to IndexAndAnalyze and Special to IndexWithStopAnalyze.
        /// Disabled and any unlisted value fall to DontIndex, so a new Index member is not indexed
        /// until a case is added here.
        /// </summary>
        public IndexFieldBehaviourEnum GetIndexBehaviour()
        {
            switch (Index)
            {
                case ManagementConfigurationPropIndexEnum.Keyword:
                    return IndexFieldBehaviourEnum.Index;
                case ManagementConfigurationPropIndexEnum.Standard:
                    return IndexFieldBehaviourEnum.IndexAndAnalyze;
                case ManagementConfigurationPropIndexEnum.Special:
                    return IndexFieldBehaviourEnum.IndexWithStopAnalyze;
                case ManagementConfigurationPropIndexEnum.Disabled:
                default:
                    return IndexFieldBehaviourEnum.DontIndex;
            }
        }

        /// <summary>
        /// DateTime and Number map to their own field types, while Text and any other value become
        /// String.
        /// </summary>
        public IndexFieldTypeEnum GetFieldType()
        {
            switch (Type)
            {
                case ManagementConfigurationPropTypeEnum.DateTime:
                    return IndexFieldTypeEnum.DateTime;
                case ManagementConfigurationPropTypeEnum.Number:
                    return IndexFieldTypeEnum.Numeric;
                case ManagementConfigurationPropTypeEnum.Text:
                default:
                    return IndexFieldTypeEnum.String;
            }
        }
    }
}
