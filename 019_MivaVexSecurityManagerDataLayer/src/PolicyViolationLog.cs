/*
 * Logs one event on a policy violation: its log type, time and JSON details, plus an optional
 * principal and an optional action.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Policies;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PolicyViolationLog
    {
        public int Id{ get; set; }
        public int PolicyViolationId { get; set; }
        /// <summary>
        /// This is nullable, as is ActionId, so an entry can be saved without either of them.
        /// </summary>
        public Nullable<int> PrincipalId { get; set; }
        public PolicyLogTypeEnum LogType { get; set; }
        public System.DateTime CreatedOn { get; set; }
        public string InfoJson { get; set; }
        public Nullable<int> ActionId { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual UserActionLogs UserActionLog { get; set; }
        public virtual PolicyViolation PolicyViolation { get; set; }
    }
}
