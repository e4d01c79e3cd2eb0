using System.Data.SqlClient;
using System.Linq;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	public static class SqlExceptionExtensions
	{
		/// <summary>
		/// 2627: a unique constraint or primary key is violated; 2601: a unique index is violated.
		/// </summary>
		public static bool IsUniqueConstraintViolation(this SqlException exception)
		{
			return exception.Errors.Cast<SqlError>().Any(e => e.Number == 2627 || e.Number == 2601);
		}

		/// <summary>
		/// 547: a foreign key (or check) constraint refuses the statement.
		/// </summary>
		public static bool IsForeignKeyViolation(this SqlException exception)
		{
			return exception.Errors.Cast<SqlError>().Any(e => e.Number == 547);
		}
	}
}
