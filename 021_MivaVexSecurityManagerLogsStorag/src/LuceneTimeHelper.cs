using System;
using System.Globalization;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// Times are indexed as the long whose digits read yyyyMMddHHmmss, so 31 Jan 2024 23:59:59 is
    /// 20240131235959. The time is taken as given: callers pass UTC.
    /// </summary>
    internal static class LuceneTimeHelper
    {
        private const string Format = "yyyyMMddHHmmss";

        public static long GetDateTimeLong(DateTime dateTime)
        {
            return long.Parse(dateTime.ToString(Format, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public static DateTime GetDateTimeFromLong(long value)
        {
            return DateTime.ParseExact(value.ToString(CultureInfo.InvariantCulture), Format, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }
}
