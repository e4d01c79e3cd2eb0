/*
 * Input for writing one log line against a policy violation: the typed log kind, an optional
 * principal and action, a JSON payload and a timestamp.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Policies;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class NewPolicyViolationActionLogInfo
    {
        public int PolicyViolationId { get; set; } 
        public PolicyLogTypeEnum LogType { get; set; }
        /// <summary>
        /// PrincipalId and ActionId are both nullable, so a log line need not name either one.
        /// </summary>
        public int? PrincipalId { get; set; }
        public int? ActionId { get; set; }
        public string InfoJson { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
