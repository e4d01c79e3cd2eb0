/*
 * Item permission scopes 0–2, each with a Description label, serialized by member name through
 * DataContract and EnumMember, and marked Obsolete with a message.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MivaVex.SecurityManager.Business.Filters.Enums
{
    [DataContract(Namespace = "")]
    [Obsolete("Ovo je sad bool")]
    public enum ItemPermissionsEnum
    {
        [EnumMember]
        [Description("Only With Unique Permissions")]
        Unique = 0,

        [EnumMember]
        [Description("All With Permissions")]
        WithPermission = 1,

        [EnumMember]
        [Description("All")]
        All = 2
    }
}
