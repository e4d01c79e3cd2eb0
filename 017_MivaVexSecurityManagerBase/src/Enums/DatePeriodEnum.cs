/*
 * Named date ranges numbered 0 to 14; the first eleven carry display text in Description
 * attributes and the rest carry none.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum DatePeriodEnum
    {
        [Description("Today")]          Today = 0,
        [Description("Yesterday")]      Yesterday = 1,
        [Description("Last 7 Days")]     Last7Days = 2,
        [Description("Last 14 Days")]     Last14Days = 3,
        [Description("Last 30 Days")]    Last30Days = 4,
        [Description("Current Month")]     CurrentMonth = 5,    
        [Description("Past Month")]   PastMonth = 6,
        [Description("Two Months Ago")]   TwoMonthsAgo = 7,
        [Description("Last Six Months")]  LastSixMonths = 8,
        [Description("Last Year")]     LastYear = 9,
        /// <summary>
        /// Custom is 10; its alias AllTime below shares both the value and the Description.
        /// </summary>
        [Description("Custom")]         Custom = 10,
        CurrentWeek = 11,
        CurrentYear = 12,
        Last24Hours = 13,
        LastQuarter = 14,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Yesterday")] PreviousDay = Yesterday,
        [Description("Past Month")] PreviousMonth = PastMonth,
        /// <summary>
        /// LastMonth and Monthly are aliases of Last30Days (4), not of PastMonth (6).
        /// </summary>
        [Description("Last 30 Days")] LastMonth = Last30Days,
        [Description("Last Year")] PreviousYear = LastYear,
        [Description("Last 7 Days")] LastWeek = Last7Days,
        [Description("Last 30 Days")] Monthly = Last30Days,
        /// <summary>
        /// AllTime maps onto Custom, so the two cannot be told apart once converted to a number.
        /// </summary>
        [Description("Custom")] AllTime = Custom,
        /// <summary>
        /// This alias and CurrentWeek carry no Description.
        /// </summary>
        AfterLastWeekStartingSunday = CurrentWeek
    }
}
