using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.Standard.Time;
using MivaVex.Standard.Time.Enums;

namespace MivaVex.SecurityManager.Business.Filters.DTOs
{
    [TypeScript]
    /// <summary>
    /// DTO used for declaring default value for filters that depend on managing date ranges.
    /// This class is useful for determining the radio buttons option and the FROM and TO value for fields that depend on such selections.
    /// </summary>
    public class DateFilterDTO : IFilterValueTransformation
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public DateFilterDTO() { }

        /// <summary>
        /// Constructor based on provided date filter
        /// </summary>
        /// <param name="datePeriod">The date period option</param>
        public DateFilterDTO(DatePeriodEnum datePeriod)
        {
            // Computes From and To at construction time, so a period like Today is fixed to the
            // moment the DTO is created, not when it is used.
            SelectedDatePeriodEnum = datePeriod;
            Transform();
        } 

        /// <summary>
        /// Based on the selected predefined period from option, the From and To values are determined and applied
        /// </summary>
        public void Transform()
        {
            //set the values for the specific predefined options 
            switch (this.SelectedDatePeriodEnum)
            {
                // Every predefined period takes both bounds from DateRange, so the exact start and
                // end times follow its rules for that option.
                case DatePeriodEnum.Today:
                    DateRange dateRangeToday = new DateRange(DateFilterOptionEnum.CurrentDay);
                    this.From = dateRangeToday.StartTime;
                    this.To = dateRangeToday.EndTime;
                    break;
                case DatePeriodEnum.CurrentWeek:
                    DateRange dateRangeCurrentWeek = new DateRange(DateFilterOptionEnum.CurrentWeek);
                    this.From = dateRangeCurrentWeek.StartTime;
                    this.To = dateRangeCurrentWeek.EndTime;
                    break;
                case DatePeriodEnum.CurrentMonth:
                    DateRange dateRangeCurrentMonth = new DateRange(DateFilterOptionEnum.CurrentMonth);
                    this.From = dateRangeCurrentMonth.StartTime;
                    this.To = dateRangeCurrentMonth.EndTime;
                    break;
                case DatePeriodEnum.CurrentYear:
                    DateRange dateRangeCurrentYear = new DateRange(DateFilterOptionEnum.CurrentYear);
                    this.From = dateRangeCurrentYear.StartTime;
                    this.To = dateRangeCurrentYear.EndTime;
                    break;
                // The previous periods and the rolling Last options use separate DateRange
                // options; Last7Days counts back from now rather than from the start of the week.
                case DatePeriodEnum.PreviousDay:
                    var dateRangePreviousDay = new DateRange(DateFilterOptionEnum.PreviousDay);
                    From = dateRangePreviousDay.StartTime;
                    To = dateRangePreviousDay.EndTime;
                    break;
                case DatePeriodEnum.PreviousMonth:
                    var dateRangePreviousMonth = new DateRange(DateFilterOptionEnum.PreviousMonth);
                    From = dateRangePreviousMonth.StartTime;
                    To = dateRangePreviousMonth.EndTime;
                    break;
                case DatePeriodEnum.PreviousYear:
                    var dateRangePreviousYear = new DateRange(DateFilterOptionEnum.PreviousYear);
                    From = dateRangePreviousYear.StartTime;
                    To = dateRangePreviousYear.EndTime;
                    break;
                case DatePeriodEnum.Last24Hours:
                    var dateRangeLast24Hours = new DateRange(DateFilterOptionEnum.Last24H);
                    From = dateRangeLast24Hours.StartTime;
                    To = dateRangeLast24Hours.EndTime;
                    break;
                case DatePeriodEnum.Last7Days:
                    var dateRangeLast7Days = new DateRange(DateFilterOptionEnum.Last7Days);
                    From = dateRangeLast7Days.StartTime;
                    To = dateRangeLast7Days.EndTime;
                    break;
                case DatePeriodEnum.Last30Days:
                    var dateRangeLast30Days = new DateRange(DateFilterOptionEnum.Last30Days);
                    From = dateRangeLast30Days.StartTime;
                    To = dateRangeLast30Days.EndTime;
                    break;
                // Custom leaves From and To as already set, so callers must assign them before or
                // after calling Transform; left unset they stay at DateTime.MinValue.
                case DatePeriodEnum.Custom:
                    // in case of the custom period, default values are expected to be set (if any defaults were provided)
                    break;
                // A value with no case here throws, so a new DatePeriodEnum member needs its own
                // case before it can be used.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// This property is used for determining the radio button option
        /// </summary>
        [TypeScriptIsNullable]

        public DatePeriodEnum SelectedDatePeriodEnum { get; set; }
        /// <summary>
        /// Holds the value for the FROM filter (used when having custom period)
        /// </summary>
        [TypeScriptIsNullable]
        public DateTime From { get; set; }
        /// <summary>
        /// Holds the value for the TO filter (used when having custom period)
        /// </summary>
        [TypeScriptIsNullable]
        public DateTime To { get; set; }
    }

}
