/*
 * Membership levels 0–2, marked Obsolete with a message that names UserRoleTypeEnum.
 */
using System;

namespace MivaVex.SecurityManager.Business.Enums
{
    [Obsolete("Koristiti UserRoleTypeEnum")]
    public enum GroupMembershipEnum
    {
        NotInGroup = 0,
        Member = 1,
        Owner = 2
    }
}
