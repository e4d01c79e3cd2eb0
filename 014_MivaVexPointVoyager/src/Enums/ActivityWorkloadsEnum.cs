namespace MivaVex.Point.Voyager.Enums
{
	/// <summary>
	/// SharePoint activity workloads.
	/// </summary>
	public enum ActivityWorkloadsEnum
	{
        /// <summary>
        /// Correspodns to Microsoft Teams calls.
        /// </summary>
        Calls,

        /// <summary>
        /// Corresponds to SharePoint sites.
        /// </summary>
		Sharepoint,
		/// <summary>
		/// Members have no explicit values and are numbered by position, so inserting a member
		/// shifts the numbers of every later one.
		/// </summary>
		PowerBI,
		PowerApps,
		Stream,
		EmailActivityUserDetail,
        /// <summary>
        /// Corresponds to Microsoft Teams chats.
        /// </summary>
		TeamsUserActivityUserDetail,
		YammerActivityUserDetail
	}
}
