using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Model
{
	public partial class ClientSite
	{
		/// <summary>
		/// Loads the root web's site groups with their identity fields, so that the root web's
		/// SiteGroups reads them without another load.
		/// </summary>
		private void loadRootWebSiteGroups(Web rootWeb)
		{
			ClientContext.Load(rootWeb.SiteGroups, groups => groups.Include(ClientGroup.IncludeExpression));
			ClientContext.ExecuteQueryCustomMivaVex();
		}
	}
}
