/*
 * Abstract grid row for groups; it only fixes EntityType to Group, and all columns come from
 * GridRowData.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Model.BaseModels.BaseGridModels
{
    [TypeScript]
    public abstract class BaseGroupViewModel : GridRowData
    {
        public override EntityTypeEnum EntityType => EntityTypeEnum.Group;
    }
}
