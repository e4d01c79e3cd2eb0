/*
 * Holds the last Exchange, Yammer and Teams activity dates for one unified group, linked by
 * GroupID; any of these dates may be null.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class GroupUnusedContent
    {
        public int GroupID { get; set; }
        public DateTime? ExchangeLastActivity { get; set; }
        public DateTime? YammerLastActivity { get; set; }
        public DateTime? TeamsLastActivity { get; set; }

        public virtual ConnectedUnifiedGroup ConnectedUnifiedGroup { get; set; }
    }
}
