/*
 * OneDrive figures for one user: used and available amounts, total, shared and externally shared
 * file counts, last sync date and connected site collection, marked [TypeScript].
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    [TypeScript]
    public class UserOneDriveInfo
    {
        public int Used { get; set; }
        public int Available { get; set; }

        /// <summary>
        /// The only nullable member, and the only one flagged [TypeScriptIsNullable].
        /// </summary>
        [TypeScriptIsNullable]
        public DateTime? LastSyncDate { get; set; }

        public int TotalFiles { get; set; }
        public int SharedFiles { get; set; }
        public int ExternallyShared { get; set; }
        public int ConnectedSiteCollectionID { get; set; }
    }
}
