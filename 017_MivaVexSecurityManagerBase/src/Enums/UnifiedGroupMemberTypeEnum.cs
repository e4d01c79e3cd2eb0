/*
 * Holds a group member's roles as bits: Owner 1, Member 2 and Guest 4, with the mixes 3, 5 and 6
 * named as well.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using System;
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [Flags]
    [TypeScript]
    public enum UnifiedGroupMemberTypeEnum
    {
        [Description("None")]
        None = 0,

        [Description("Owner")]
        Owner = 1,

        [Description("Member")]
        Member = 2,

        /// <summary>
        /// OwnerMember (3 = 1 + 2) is labelled "Owner", so someone who is both shows as an owner;
        /// GuestMember (6) likewise shows as "Guest".
        /// </summary>
        [Description("Owner")]
        OwnerMember = 3,

        [Description("Guest")]
        Guest = 4,

        [Description("Guest Owner")]
        GuestOwner = 5,

        [Description("Guest")]
        GuestMember = 6,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Guest")] External = Guest,
        [Description("Member")] Members = Member,
        [Description("Owner")] Owners = Owner,
        [Description("Owner")] OwnerAndMember = OwnerMember,
        [Description("None")] Unknown = None,
        [Description("Owner")] ADD_MEMBERS_AND_OWNERS = OwnerMember,
        [Description("Member")] ADD_ONLY_MEMBERS = Member
    }
}
