/*
 * An empty subclass of BaseUserViewModel: it adds no members, so it carries only the inherited
 * data, under its own type name.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Model.BaseModels.BasePrincipalViewModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;


namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
    public class UserOneDriveGridViewModel : BaseUserViewModel
    {
    }
}
