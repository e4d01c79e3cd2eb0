/*
 * Plain data holder for one tenant's delta link of a given type and when it was created.
 */
using System;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.DeltaLinks;

namespace MivaVex.SecurityManager.Office365UsersWorker.Model
{
	public class DeltaLinkDTO : IDeltaLink
	{
		public int TenantID { get; set; }
		public DeltaLinkTypeEnum DeltaLinkType { get; set; }
		public string DeltaLink { get; set; }
		public DateTime CreatedOn { get; set; }
	}
}
