/*
 * A two-state show or hide switch for child audit logs; Show is 0, so it is the default.
 */
using System.ComponentModel;

namespace MivaVex.SecurityManager.Business.Enums
{
    public enum ChildAuditLogsDisplayEnum
    {
        [Description("Show")]
        Show = 0,

        [Description("Hide")]
        Hide = 1
    }
}
