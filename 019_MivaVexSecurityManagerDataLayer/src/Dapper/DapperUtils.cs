/*
 * Replaces Dapper's process-wide date handling so DateTime and DateTimeOffset values are written
 * as UTC and read back marked as UTC, and lets the global command timeout be set.
 * InstallDateTimeMappers removes Dapper's built-in maps for both types and their nullable forms,
 * then registers the two nested handlers. Both settings are static, so one call affects every
 * later query in the process.
 */
using Dapper;
using System;
using System.Data;

namespace MivaVex.SecurityManager.DataLayer.Dapper
{
    public static class DapperUtils
    {
        public static void InstallDateTimeMappers()
        {
            SqlMapper.RemoveTypeMap(typeof(DateTimeOffset));
            SqlMapper.RemoveTypeMap(typeof(DateTimeOffset?));
            SqlMapper.RemoveTypeMap(typeof(DateTime));
            SqlMapper.RemoveTypeMap(typeof(DateTime?));
            SqlMapper.AddTypeHandler(typeof(DateTimeOffset), new DateTimeOffsetTypeHandler());
            SqlMapper.AddTypeHandler(typeof(DateTime), new DateTimeTypeHandler());
        }

        public static void SetCommandTimeout(int timeout)
        {
            // Zero keeps Dapper's current timeout, and any other value, negative included, is
            // stored as is.
            if (timeout == 0)
            {
                return;
            }

            SqlMapper.Settings.CommandTimeout = timeout;
        }


        class DateTimeOffsetTypeHandler : SqlMapper.TypeHandler<DateTimeOffset>
        {
            public override void SetValue(IDbDataParameter parameter, DateTimeOffset value)
            {
                switch (parameter.DbType)
                {
                    case DbType.DateTime2:
                    case DbType.DateTime:
                        // Plain date columns get the UTC clock time, so 10:00 at +02:00 is stored
                        // as 08:00 and the offset is lost.
                        parameter.Value = value.UtcDateTime;
                        break;
                    case DbType.DateTimeOffset:
                        parameter.Value = value;
                        break;
                    default:
                        // Any other parameter type is rejected rather than converted.
                        throw new InvalidOperationException("DateTimeOffset must be assigned to a DbType.DateTime SQL field.");
                }
            }

            public override DateTimeOffset Parse(object value)
            {
                switch (value)
                {
                    case DateTime date:
                        // The stored time is taken as UTC without shifting it, so 08:00 of any
                        // Kind becomes 08:00+00:00.
                        return new DateTimeOffset(DateTime.SpecifyKind(date, DateTimeKind.Utc), TimeSpan.Zero);
                    case DateTimeOffset dateOffset:
                        return dateOffset;
                }

                throw new InvalidOperationException("Must be DateTime or DateTimeOffset object to be mapped.");
            }
        }

        class DateTimeTypeHandler : SqlMapper.TypeHandler<DateTime>
        {
            public override void SetValue(IDbDataParameter parameter, DateTime value)
            {
                // Only Local values are converted, and Utc or Unspecified ones are written
                // unchanged.
                parameter.Value = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
            }

            public override DateTime Parse(object value)
            {
                // Sets the Kind to Utc without changing the clock time, and a value that is not a
                // DateTime makes the cast throw.
                return DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc);
            }
        }
    }

}
