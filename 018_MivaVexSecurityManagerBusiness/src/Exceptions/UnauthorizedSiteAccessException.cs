using System;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// The caller may not access the connected site.
    /// </summary>
    public class UnauthorizedSiteAccessException : UnauthorizedAccessException
    {
        public UnauthorizedSiteAccessException(int siteId) : base($"You are not allowed to access the site {siteId}.")
        {
            SiteId = siteId;
        }

        public int SiteId { get; }
    }
}
