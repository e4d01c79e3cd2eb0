using System;
using System.Collections.Generic;

namespace MivaVex.Point.Voyager.Enums
{
	/// <summary>
	/// Represents a type of SharePoint object. The values are limited to site-related objects.
	/// </summary>
	[Flags]
	public enum ObjectTypeEnum
	{
		Site = 1,
		Web = 2,
		List = 4,
		/// <summary>
		/// DocumentLibrary (12) and PageLibrary (20) include the List bit 4, so HasFlag(List) is
		/// true for them. Document (96) and Page (160) include the ListItem bit 32 in the same way.
		/// </summary>
		DocumentLibrary = 8 | 4,
		PageLibrary = 16 | 4,
		ListItem = 32,
		Document = 64 | 32,
		Page = 128 | 32,
		Folder = 256
	}
}
