using System;
using System.Runtime.Serialization;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	/// <summary>
	/// The database refused the changes for what they hold (a unique key is taken).
	/// </summary>
	[Serializable]
	public class BadRequestRepositoryException : RepositoryException
	{
		public BadRequestRepositoryException(Exception innerException)
			: base(innerException)
		{
		}

		protected BadRequestRepositoryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
