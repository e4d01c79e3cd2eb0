/*
 * Gives Dynamic LINQ expression strings helper functions they can call by class name, because the
 * DynamicLinqType attribute registers the class with the parser. The helpers convert values to
 * int, test for null, and compare dates with day offsets from today's local date.
 */
using System;
using System.Linq.Dynamic.Core.CustomTypeProviders;

namespace MivaVex.SecurityManager.Reports.ReportViews
{
    [DynamicLinqType]
    public static class DynamicLinqExtensions
    {
        public static int GetIntOrDefault(object value)
        {
            if (value == null)
                return -1;

            try
            {
                // Null input and any conversion failure both return -1, so a condition such as ">
                // 0" leaves out both kinds of row.
                return Convert.ToInt32(value);
            }
            catch
            {
                return -1;
            }
        }

        public static bool IsObjectNull(object value)
        {
            return value == null;
        }

        public static bool DateInRange(DateTime date, long range)
        {
            // Only calendar dates are compared. With range 7 on the 10th, compareDate is the 3rd,
            // so dates from the 4th onward match.
            DateTime compareDate = DateTime.Now.AddDays(range * -1);
            return date.Date > compareDate.Date;
        }

        public static bool DateInRange(DateTime? date, long range)
        {
            // A null date never matches.
            return date != null ? DateInRange(date.Value, range) : false;
        }

        public static bool DateBefore(DateTime date, long days)
        {
            // The check is strictly earlier. With days 30, a date exactly 30 days ago does not
            // match, but one 31 days ago does.
            DateTime compareDate = DateTime.Now.AddDays(days * -1);
            return compareDate.Date > date.Date;
        }

        public static bool DateBefore(DateTime? date, long days)
        {
            return date != null ? DateBefore(date.Value, days) : false;
        }
    }
}
