/*
 * Extends the base user tree row for an active-users report with department, last sign-in time,
 * site type and a hit count. Only Department, LastLoggedIn and UserHits carry column settings.
 * LastLoggedIn has IsVisibleByDefault set to false.
 */
using System;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class ActiveUsersReportViewModel : BaseUserTreeViewModel, ISiteIconFormatter
    {
        [ColumnDefinition(MinWidth = 150)]
        public string Department { get; set; }
        [TypeScriptIsNullable]
        [DateColumnDefinition(HeaderText = "Last Logged In", Width = 170, MinWidth = 170, IsVisibleByDefault = false)]
        public DateTime? LastLoggedIn { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        [ColumnDefinition(MinWidth = 150)]
        public int UserHits { get; set; }
    }
}
