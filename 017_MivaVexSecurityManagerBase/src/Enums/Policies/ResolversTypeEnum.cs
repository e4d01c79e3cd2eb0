using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    /// <summary>
    /// Flags: combine resolvers with bitwise OR, e.g. ManagerOfReviewer | SpecificPeople = 5; None
    /// (0) means no resolver.
    /// </summary>
    [TypeScript]
    [Flags]
    public enum ResolversTypeEnum
    {
        [Description("None")]
        None                      = 0,
        [Description("Manager of Reviewer")]
        ManagerOfReviewer         = 1,
        [Description("MivaVex Point Administrators")]
        MivaVexPointAdmins         = 2,
        [Description("Custom Recipients")]
        SpecificPeople            = 4,
    }
}
