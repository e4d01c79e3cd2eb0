/*
 * Bit flags for what a review covers: two membership bits (1, 2) and two shared-content bits (4,
 * 8), plus named unions for common combinations.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Tasks.Policies
{
    [TypeScript]
    [Flags]
    public enum ReviewScopeEnum
    {
        /// <summary>
        /// None (0) has no bits set.
        /// </summary>
        None                                    = 0,
        InternalMembers                         = 1,
        [Description("Memberships (Guests Only)")]
        GuestMembers                            = 2,
        OutsideGroupSharedContent               = 4,
        [Description("Shared Content (External Only)")]
        ExternallySharedContent                 = 8,
        /// <summary>
        /// AllMembers = 1 | 2 = 3, and AllSharedContent = 4 | 8 = 12.
        /// </summary>
        [Description("Memberships (All)")]
        AllMembers                              = InternalMembers | GuestMembers,
        [Description("Shared Content (All)")]
        AllSharedContent                        = OutsideGroupSharedContent | ExternallySharedContent,
        /// <summary>
        /// The mixed unions are 2 | 8 = 10, 3 | 8 = 11 and 2 | 12 = 14; All is 3 | 12 = 15, with
        /// every bit set.
        /// </summary>
        [Description("Memberships (Guests Only) and Shared Content (External Only)")]
        GuestMembersAndExternallySharedContent  = GuestMembers | ExternallySharedContent,
        [Description("Memberships (All) and Shared Content (External Only)")]
        AllMembersAndExternallySharedContent    = AllMembers | ExternallySharedContent,
        [Description("Memberships (Guests Only) and Shared Content (All)")]
        GuestMembersAndAllSharedContent         = GuestMembers | AllSharedContent,
        [Description("All")]
        All                                     = AllMembers | AllSharedContent
    }
}
