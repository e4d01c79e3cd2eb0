using System;
using System.Collections.Generic;

namespace MivaVex.Point.Voyager.Dtos
{
    /// <summary>
    /// Represents the aggregated results of the adoption dashboard.
    /// </summary>
    public class AdoptionDashboardReportData
    {
        /// <summary>
        /// The three service usage objects are created here so they are never null on a new
        /// instance. UserUsageData is not created and stays null until it is set.
        /// </summary>
        public AdoptionDashboardReportData()
        {
            SharePointUsageData = new ServiceUsageData();
            TeamsUsageData = new ServiceUsageData();
            TeamsCallsUsageData = new ServiceUsageData();
        }

        ///<summary>
        /// The start date of the report range.
        ///</summary>
        public DateTime StartDate { get; set; }

        ///<summary>
        /// The end date of the report range.
        ///</summary>
        public DateTime EndDate { get; set; }

        ///<summary>
        /// Users usage data.
        ///</summary>
        public Dictionary<string, UserUsageData> UserUsageData { get; set; }

        ///<summary>
        /// SharePoint usage data.
        ///</summary>
        public ServiceUsageData SharePointUsageData { get; set; }

        ///<summary>
        /// Teams messages usage data.
        ///</summary>
        public ServiceUsageData TeamsUsageData { get; set; }

        ///<summary>
        /// Teams calls usage data.
        ///</summary>
        public ServiceUsageData TeamsCallsUsageData { get; set; }
    }

    /// <summary>
    /// Represents the users usage data.
    /// </summary>
    public class UserUsageData
    {
        /// <summary>
        /// Per-user index for each service, keyed by the outer dictionary's string key in
        /// AdoptionDashboardReportData.
        /// </summary>
        public double SharePointUsageIndex { get; set; }
        public double TeamsUsageIndex { get; set; }
        public double TeamsCallsUsageIndex { get; set; }
    }

    /// <summary>
    /// Represents usage results of a service.
    /// </summary>
    public class ServiceUsageData
    {
        /// <summary>
        /// Only UserCountOverTime is created here. UsersCountOverMonths stays null until it is
        /// assigned, so readers must check it before use.
        /// </summary>
        public ServiceUsageData()
        {
            UserCountOverTime = new Dictionary<DateTime, int>();
        }

        ///<summary>
        /// Number of active users in the report date range.
        ///</summary>
        public double ActiveUserCount { get; set; }

        ///<summary>
        /// Percentage of active users.
        ///</summary>
        public int ActiveUserPercentage { get; set; }

        ///<summary>
        /// For each activity over time.
        ///</summary>
        public Dictionary<DateTime, int> UserCountOverTime { get; set; }

        ///<summary>
        /// The most active user.
        ///</summary>
        public string MostActiveUser { get; set; }

        ///<summary>
        /// For each month, how many active users were there. 
        /// This is for retention rate purposes.
        ///</summary>
        public Dictionary<int, int> UsersCountOverMonths { get; set; }
    }

}
