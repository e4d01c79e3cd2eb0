using System;
using System.Runtime.Serialization;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	/// <summary>
	/// The database refused the changes because a row still referenced by another is to go.
	/// </summary>
	[Serializable]
	public class ForeignKeyViolationException : RepositoryException
	{
		public ForeignKeyViolationException(Exception innerException)
			: base(innerException)
		{
		}

		protected ForeignKeyViolationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
