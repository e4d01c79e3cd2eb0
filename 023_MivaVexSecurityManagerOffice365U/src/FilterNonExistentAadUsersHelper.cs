/*
 * Finds database principals that no longer appear among the directory's users. The constructor
 * builds a lookup of database principals keyed by GUID. Each Filter call removes every entry whose
 * GUID matches a Graph user's Id. The two getters then return what is left, with or without
 * principals already marked deleted. Call Filter with the complete user set before reading either
 * list.
 */
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Office365UsersWorker
{
    class FilterNonExistentAadUsersHelper
    {
        private readonly Dictionary<Guid, PrincipalInDatabase> _principalsInDatabaseLookup;

        public FilterNonExistentAadUsersHelper(IEnumerable<PrincipalInDatabase> principalsInDatabase)
        {
            // When several principals share a GUID, only the first one is kept.
            _principalsInDatabaseLookup = principalsInDatabase.GroupBy(x => x.PrincipalGuid)
                .ToDictionary(x => x.Key, x => x.FirstOrDefault());
        }

        public void Filter(IEnumerable<User> users)
        {
            foreach (var user in users)
            {
                // An empty Id or one that is not a GUID is skipped, so it never removes an entry.
                if (string.IsNullOrEmpty(user.Id) || !Guid.TryParse(user.Id, out var userId))
                    continue;

                _principalsInDatabaseLookup.Remove(userId);
            }
        }

        public List<PrincipalInDatabase> GetAllUsersNotFoundOnAAD()
        {
            return _principalsInDatabaseLookup.Values.ToList();
        }

        public List<PrincipalInDatabase> GetAllUsersNotFoundOnAADNotMarkedAsDeletedInDatabase()
        {
            return _principalsInDatabaseLookup.Values.Where(x => !x.IsDeleted).ToList();
        }
    }
}
