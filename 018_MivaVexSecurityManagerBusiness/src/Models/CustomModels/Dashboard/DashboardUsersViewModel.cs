/*
 * Holds dashboard user counts and a daily new-users trend over the last 31 days. The constructor
 * seeds it with zeros and AddNewUserToTrend fills it. TotalNewUsersCount is set separately; the
 * trend does not update it.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class DashboardUsersViewModel
    {
        private readonly Dictionary<DateTime, TrendInfo> _newUsersTrendMap;

        public DashboardUsersViewModel()
        {
            _newUsersTrendMap = new Dictionary<DateTime, TrendInfo>();
            for (int daysAgo = 30; daysAgo >= 0; daysAgo--)
            {
                var date = DateTime.Now.AddDays(-daysAgo).Date;
                _newUsersTrendMap.Add(date, new TrendInfo(date));
            }
        }

        public int TotalUsersCount { get; set; }
        public int TotalNewUsersCount { get; set; }
        public int ExternalUsersCount { get; set; }
        public int SignInBlockedCount { get; set; }
        public int InactiveUsersCount { get; set; }
        public int AdministratorCount { get; set; }
        public List<TrendInfo> NewUsersTrend => _newUsersTrendMap.Values.ToList();

        /// <summary>
        /// Compares on the date part only, so any time on a seeded day counts. A user created 40
        /// days ago falls outside the map and is ignored.
        /// </summary>
        public void AddNewUserToTrend(DateTime dateCreated)
        {
            if (!_newUsersTrendMap.ContainsKey(dateCreated.Date))
                return;

            _newUsersTrendMap[dateCreated.Date].Value++;
        }
    }
}
