/*
 * Row model for the audit overview grid. The six attributed properties form the columns in
 * positions 1 to 6, from date through details, while Id, Fields, Name and RowId carry row data
 * outside that column set.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using ColumnDefinitionAttributes = MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    [TypeScript]
    public class AuditOverviewGridViewModel : GridRowData, IAuditRow
    {
        [ColumnDefinitionAttributes.DateColumnDefinition(Position = 1, MinWidth = 170, Width = 170, HeaderText = "Date")]
        public DateTime CreationTime { get; set; }

        [ColumnDefinition(Position = 2, MinWidth = 150, HeaderText = "Activity")]
        public string Operation { get; set; }

        [ColumnDefinition(Position = 3, MinWidth = 200, HeaderText = "Performed By")]
        public string UserId { get; set; }

        [ColumnDefinition(Position = 4, Width = 140, HeaderText = "IP Address")]
        public string ClientIP { get; set; }

        [ColumnDefinition(Position = 5, Width = 300)]
        public string Item { get; set; }

        [ColumnDefinition(Position = 6, MinWidth = 250)]
        public string Details { get; set; }

        /// <summary>
        /// Marked nullable for TypeScript, so client code must allow a row without an Id.
        /// </summary>
        [TypeScriptIsNullable]
        public string Id { get; set; }

        /// <summary>
        /// Initialized to an empty dictionary, so entries can be added to a newly built row without
        /// a null check. It is left out of the generated TypeScript.
        /// </summary>
        [TypeScriptIgnore]
        public Dictionary<string, object> Fields { get; set; } = new Dictionary<string, object>();

        public override string Name { get; set; }

        public int RowId { get; set; }
    }
}
