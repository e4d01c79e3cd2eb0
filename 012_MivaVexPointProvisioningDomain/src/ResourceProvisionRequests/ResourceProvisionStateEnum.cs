/*
 * Lifecycle states of a provisioning request; every member carries a Description with display
 * text, which differs from the member name for ApprovalPending and Fail.
 */
using System.ComponentModel;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;

public enum ResourceProvisionStateEnum
{
    [Description("New")]
    New = 0,
    [Description("Awaiting Approval")]
    ApprovalPending = 1,
    [Description("Approved")]
    Approved = 2,
    [Description("Rejected")]
    Rejected = 3,
    [Description("Provisioning")]
    Provisioning = 4,
    [Description("Completed")]
    Completed = 5,
    [Description("Failed")]
    Fail = 6,
    [Description("Canceled")]
    Canceled = 7,
    /// <summary>
    /// Value 8 is set explicitly, so it does not depend on this member's position after Canceled.
    /// </summary>
    [Description("Approval Request Created")]
    ApprovalRequestCreated = 8
}
