using System.Data.SqlClient;
using System.Linq;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
    public static class SqlExceptionExtensions
    {
        /// <summary>
        /// SQL Server's errors for a duplicate key: 2627 for a unique or primary key constraint,
        /// 2601 for a unique index.
        /// </summary>
        private static readonly int[] UniqueConstraintViolationNumbers = { 2627, 2601 };

        public static bool IsUniqueConstraintViolation(this SqlException exception)
        {
            return exception.Errors.Cast<SqlError>().Any(error => UniqueConstraintViolationNumbers.Contains(error.Number));
        }

        /// <summary>
        /// SQL Server's error 547: a foreign key (or check) constraint refuses the statement.
        /// </summary>
        public static bool IsForeignKeyViolation(this SqlException exception)
        {
            return exception.Errors.Cast<SqlError>().Any(error => error.Number == 547);
        }
    }
}
