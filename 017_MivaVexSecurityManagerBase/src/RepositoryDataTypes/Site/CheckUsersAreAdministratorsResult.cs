/*
 * Groups flat site-to-administrator rows by site ID in one pass and answers who administers a
 * site. Every query reads the two structures filled by the row constructor. The parameterless
 * constructor leaves them empty, so every lookup then finds nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class CheckUsersAreAdministratorsResult
    {
        /// <summary>
        /// Sets compare AdministratorDetails by reference, so two identical rows for one site
        /// become two entries.
        /// </summary>
        private readonly Dictionary<int, HashSet<AdministratorDetails>> _siteAdminsMapBySite =
            new Dictionary<int, HashSet<AdministratorDetails>>();

        private readonly HashSet<int> _sitesWithSingleAdmin = new HashSet<int>();

        public CheckUsersAreAdministratorsResult()
        {
        }

        public CheckUsersAreAdministratorsResult(IEnumerable<SiteAdministratorMapDTO> siteAdminsMap)
        {
            initialize(siteAdminsMap);
        }

        private void initialize(IEnumerable<SiteAdministratorMapDTO> siteAdminsMap)
        {
            foreach (var item in siteAdminsMap)
            {
                if (!_siteAdminsMapBySite.ContainsKey(item.SiteID))
                {
                    _siteAdminsMapBySite[item.SiteID] = new HashSet<AdministratorDetails>();
                }

                _siteAdminsMapBySite[item.SiteID].Add(new AdministratorDetails
                {
                    PrincipalId = item.PrincipalID,
                    Name = item.Details,
                    PrincipalType = item.ParentPrincipalType,
                    ParentPrincipalId = item.ParentPrincipalId
                });

                // One row with IsSingleAdmin set is enough to flag its site; a later row with the
                // flag cleared never removes it.
                if (item.IsSingleAdmin)
                {
                    _sitesWithSingleAdmin.Add(item.SiteID);
                }
            }
        }

        public HashSet<AdministratorDetails> GetAdminsForSite(int siteId)
        {
            // Returns the stored set itself, so a caller's changes affect later lookups; an
            // unknown site gets a new empty set that is not kept.
            var siteAdmins = _siteAdminsMapBySite.TryGetValue(siteId, out var value)
                ? value
                : new HashSet<AdministratorDetails>();
            return siteAdmins;
        }

        public bool IsUserAdmin(int siteId, int principalId)
        {
            return GetAdministratorDetailsOnSite(siteId, principalId) != null;
        }

        public bool HasSiteOnlyOneAdmin(int siteId)
        {
            return _sitesWithSingleAdmin.Contains(siteId);
        }

        public AdministratorDetails GetAdministratorDetailsOnSite(int siteId, int principalId)
        {
            // Set order is unspecified, so if a principal has several entries on one site, which
            // of them is returned is not fixed.
            return GetAdminsForSite(siteId).FirstOrDefault(s => s.PrincipalId == principalId);
        }
    }
}
