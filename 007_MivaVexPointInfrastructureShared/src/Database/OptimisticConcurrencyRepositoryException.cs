using System;
using System.Runtime.Serialization;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	/// <summary>
	/// A row was changed by someone else since it was read: its version no longer matches.
	/// </summary>
	[Serializable]
	public class OptimisticConcurrencyRepositoryException : RepositoryException
	{
		public OptimisticConcurrencyRepositoryException(Exception innerException)
			: base(innerException)
		{
		}

		protected OptimisticConcurrencyRepositoryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
