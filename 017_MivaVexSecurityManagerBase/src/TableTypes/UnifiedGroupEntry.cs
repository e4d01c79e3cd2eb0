/*
 * Links a group id to an object guid, with an owner flag.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class UnifiedGroupEntry
    {
        public int GroupID { get; set; }
        public Guid UnifiedGroupObjectID { get; set; }
        public bool IsOwner { get; set; }
    }
}
