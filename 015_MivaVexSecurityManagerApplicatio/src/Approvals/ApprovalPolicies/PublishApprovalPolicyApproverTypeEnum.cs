/*
 * Kinds of approver for a publish approval policy, each carrying a display description and marked
 * with TypeScript.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Application.Approvals.ApprovalPolicies
{
    [TypeScript]
    public enum PublishApprovalPolicyApproverTypeEnum
    {
        /// <summary>
        /// Values start at 1, so the default value 0 matches no member.
        /// </summary>
        [Description("Manager of Requester")]
        Manager = 1,
        [Description("MivaVex Point Administrators")]
        PointAdmin = 2,
        [Description("Custom Recipients")]
        Specific = 3
    }
}
