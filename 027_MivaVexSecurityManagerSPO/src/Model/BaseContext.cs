using System;

namespace MivaVex.SecurityManager.SPO.Model
{
	/// <summary>
	/// MinId is the empty id: a folder cached under it has no id to query by.
	/// </summary>
	internal static class BaseContext
	{
		public static readonly Guid MinId = Guid.Empty;
	}
}
