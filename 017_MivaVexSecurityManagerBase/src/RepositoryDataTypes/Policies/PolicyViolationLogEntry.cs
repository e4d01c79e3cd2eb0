/*
 * Read model for one policy violation log line: the acting principal's ID and name, the time, the
 * log and action types as raw ints, and three JSON payloads.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class PolicyViolationLogEntry
    {
        public int PrincipalId { get; set; }
        public string PrincipalDisplayName { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// LogType is a raw int here, unlike the PolicyLogTypeEnum used in
        /// NewPolicyViolationActionLogInfo when a log line is written.
        /// </summary>
        public int LogType { get; set; }
        public string InfoJson { get; set; }
        public int ActionType { get; set; }
        public string InitialDetailsJson { get; set; }
        public string DetailsJson { get; set; }
    }
}
