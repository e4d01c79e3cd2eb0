using System;
using System.Runtime.Serialization;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	/// <summary>
	/// A failure of the database while the unit of work saved its changes.
	/// </summary>
	[Serializable]
	public class RepositoryException : Exception
	{
		public RepositoryException(Exception innerException)
			: base(innerException.Message, innerException)
		{
		}

		protected RepositoryException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
