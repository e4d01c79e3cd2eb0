/*
 * Extends the awaiting-response row for completed requests. It adds the completing action, who
 * completed it and when, plus a comment column. It also overrides both the on-screen status column
 * and its export text, so the status reads as the completion outcome rather than the awaiting
 * state.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.LifecycleManagement
{
    [TypeScript]
    public class HistoryGridViewModel : AwaitingResponseGridViewModel
    {
        #region PROPERTIES

        public InactiveContentActionsEnum CompleteAction { get; set; }

        public BaseUserViewModel CompletedBy { get; set; }

        public DateTime CompletedOn { get; set; }

        [InactiveContentCompletedByColumnDefinition(HeaderText = "Status", MinWidth = 280, IsPrintable = false)]
        public override AwaitingResponseStatusEnum AwaitingResponseStatus { get; set; }

        [ColumnDefinition(MinWidth = 200)]
        public string Comment { get; set; }

        [ExportOnlyColumnDefinition(HeaderText = "Status", MinWidth = 280, ExportPosition = 3)]
        [JsonIgnore]
        public override string AwaitingResponseStatusExport
        {
            get
            {
                var completedActionStr = string.Empty;
                // Only Archive, KeepActive and Delete get a verb. Any other CompleteAction leaves
                // the string empty, so the text starts with " by ".
                switch (CompleteAction)
                {
                    case InactiveContentActionsEnum.Archive:
                        completedActionStr = "Archived";
                        break;
                    case InactiveContentActionsEnum.KeepActive:
                        completedActionStr = "Kept";
                        break;
                    case InactiveContentActionsEnum.Delete:
                        completedActionStr = "Deleted";
                        break;
                }

                // For Archive and a user named "Admin", this gives "Archived by Admin on "
                // followed by CompletedOn. Unlike the base class's date-only exports, CompletedOn
                // uses the default ToString, which shows date and time in the current culture.
                return $"{completedActionStr} by {CompletedBy.Name} on {CompletedOn}";
            }
        }

        #endregion
    }
}
