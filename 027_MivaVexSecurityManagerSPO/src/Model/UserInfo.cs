using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.SPO.Model
{
	/// <summary>
	/// Offers basic information about the currently logged on user.
	/// </summary>
	[TypeScript]
	public class UserInfo
	{
		///<summary>
		/// The user's Id
		///</summary>
		[TypeScriptIsNullable]
		public Guid? Id { get; set; }

		///<summary>
		/// The user's display name
		///</summary>
		public string DisplayName { get; set; }

		///<summary>
		/// The user's user name
		///</summary>
		public string Username { get; set; }

		///<summary>
		/// The user's email
		///</summary>
		[TypeScriptIsNullable]
		public string Email { get; set; }

		///<summary>
		/// The user's organization name
		///</summary>
		public string OrganizationName { get; set; }

        ///<summary>
        /// The user's photo path
        ///</summary>
        public string Photo { get; set; }

        // The directory's record of the user, as the tenant loader reads it.
        public string Upn { get; set; }
        public string SiteEmail { get; set; }
        public Guid Guid { get; set; }
        public bool IsAdfsSync { get; set; }
        public string ImmutableId { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string UserAvatar { get; set; }
    }
}
