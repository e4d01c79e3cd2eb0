/*
 * Permission view modes 0–2 under a DataContract with an empty namespace. Each member has
 * EnumMember, so the DataContract serializer writes member names, and renaming a member changes
 * the serialized form.
 */
using System.Runtime.Serialization;


namespace MivaVex.SecurityManager.Business.Enums
{
    [DataContract(Namespace = "")]
    public enum PermissionsViewTypeEnum
    {        
        [EnumMember]
        AllUsers=0,

        [EnumMember]
        OnlyDirectlyGiven=1,

        [EnumMember]
        GroupMemberships=2
    }
}
