/*
 * Holds dashboard counts and storage for one resource kind, plus a daily new-sites trend. The
 * constructor seeds 31 zero-valued TrendInfo entries, one per day from 30 days ago to today, and
 * AddNewSiteToTrend increments them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class DashboardInventoryResourceInfo
    {
        public int TotalCount { get; set; }
        public int NewCount { get; set; }
        public double StorageUsedInMB { get; set; }
        private readonly Dictionary<DateTime, TrendInfo> _newSitesTrendMap;
        public List<TrendInfo> NewSitesTrend => _newSitesTrendMap.Values.ToList();

        public DashboardInventoryResourceInfo()
        {
            _newSitesTrendMap = new Dictionary<DateTime, TrendInfo>();
            for (int daysAgo = 30; daysAgo >= 0; daysAgo--)
            {
                var date = DateTime.Now.AddDays(-daysAgo).Date;
                _newSitesTrendMap.Add(date, new TrendInfo(date));
            }
        }

        /// <summary>
        /// Matches on the date part only. A site created at 14:30 today hits today's midnight key
        /// and raises its Value from 0 to 1. Dates outside the seeded window are dropped.
        /// </summary>
        public void AddNewSiteToTrend(DateTime dateCreated)
        {
            if (!_newSitesTrendMap.ContainsKey(dateCreated.Date))
                return;

            _newSitesTrendMap[dateCreated.Date].Value++;
        }
    }
}
