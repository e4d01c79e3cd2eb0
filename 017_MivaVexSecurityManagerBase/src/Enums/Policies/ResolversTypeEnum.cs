/*
 * Bit flags for resolver kinds, combinable with |; None (0) sets no bit, and each alias reuses a
 * single existing bit.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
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
        GroupOwners = 8,
        /// <summary>
        /// Equals 8 | 4 = 12, so HasFlag(GroupOwners) and HasFlag(SpecificPeople) are both true for
        /// it, and a value of exactly 12 prints as this name.
        /// </summary>
        GroupOwnersAndAdditionalAdmins = GroupOwners | SpecificPeople,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Manager of Reviewer")] DirectManager = ManagerOfReviewer,
        [Description("MivaVex Point Administrators")] PointAdmin = MivaVexPointAdmins,
        [Description("Custom Recipients")] SolutionAdmin = SpecificPeople
    }
}
