/*
 * Progress record with a message, a step status, total and current item counters, an error flag
 * and a list of extra strings.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.SignalR.DataTypes
{
    public class PermissionActionProgress
    {
        public string Message { get; set; }

        public LoadingStepStatusEnum Status { get; set; }

        public int TotalNumberOfItems { get; set; }

        public int CurrentItem { get; set; }

        public bool HasErrors { get; set; }

        /// <summary>
        /// Not initialised here, so the list stays null until it is assigned.
        /// </summary>
        public List<string> DataStrings { get; set; }
    }
}
