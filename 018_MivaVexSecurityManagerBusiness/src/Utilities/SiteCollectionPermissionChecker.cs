/*
 * Answers whether the current user may edit permissions on a site collection, based only on
 * whether that user is a site admin of the wrapped ClientSite.
 */
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class SiteCollectionPermissionChecker
    {
        private ClientSite _site;

        public SiteCollectionPermissionChecker(ClientSite site)
        {
            _site = site;
        }

        public bool CanCurrentUserEditPermissions()
        {
            return _site.IsCurrentUserSiteAdmin();
        }
    }
}
