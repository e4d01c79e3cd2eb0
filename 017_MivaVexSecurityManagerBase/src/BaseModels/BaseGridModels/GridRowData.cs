using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.BaseModels.BaseGridModels
{
    /// <summary>
    /// Root of every grid row. DatabaseId is the key used for equality in the user rows.
    /// </summary>
    [TypeScript]
    public abstract class GridRowData : IActions
    {
        public int DatabaseId { get; set; }

        [DrillColumnDefinition(LinkTargetTypeEnum.CurrentTab, MinWidth = 200)]
        public virtual string Name { get; set; }

        public virtual EntityTypeEnum EntityType { get; set; }

        /// <summary>
        /// Every row starts out with its own list instance, so adding to Actions on one row
        /// does not change the actions of other rows.
        /// </summary>
        public virtual List<string> Actions { get; set; }

        protected GridRowData()
        {
            Actions = new List<string>();
        }
    }
}
