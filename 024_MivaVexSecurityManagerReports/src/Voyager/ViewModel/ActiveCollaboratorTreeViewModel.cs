/*
 * Row of the active-collaborators tree. It adds department, last sign-in, call count and chat
 * message count to the base user tree row. The nullable columns can be empty for users with no
 * data, and the last-login column is hidden by default.
 */
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel;

[TypeScript]
public class ActiveCollaboratorTreeViewModel : BaseUserTreeViewModel
{
    [ColumnDefinition(MinWidth = 150)]
    public string Department { get; set; }

    [TypeScriptIsNullable]
    [DateColumnDefinition(HeaderText = "Last Logged In", Width = 170, MinWidth = 170, IsVisibleByDefault = false)]
    public DateTime? LastLoggedIn { get; set; }

    [TypeScriptIsNullable]
    [ColumnDefinition(MinWidth = 150)]
    public int? Calls { get; set; }

    [TypeScriptIsNullable]
    [ColumnDefinition(MinWidth = 150)]
    public int? ChatMessages { get; set; }
}
