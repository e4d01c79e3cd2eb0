using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum CollaboratorTypeEnum
    {
        [Description("Administrator")]              Administrator = 0,
        [Description("Full Control")]      FullControlOnRootWeb = 1,
        Collaborator = 2,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Full Control")] FullControl = FullControlOnRootWeb
    }
}
