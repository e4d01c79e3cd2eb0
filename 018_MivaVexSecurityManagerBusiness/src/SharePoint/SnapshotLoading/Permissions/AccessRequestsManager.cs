/*
 * Turns the pending access requests read from an access-request list into crawler entries and
 * queues them in a CommitableCache for batched insertion. OnLoadList filters the requests, maps
 * each one through mapAccessRequestToDbEntry and keeps one entry per web, principal and requested
 * object. It then records the kept entries in _allWebsAccessRequestsForSite and hands them to the
 * cache. That list outlives each call, so requests from later lists are filtered against every
 * entry this manager accepted earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions
{
    internal class AccessRequestsManager
    {
        private readonly CommitableCache<ISharePointObjectPendingAccessRequestCrawlerEntry> _commitableCache;
        /// <summary>
        /// Accumulates every entry accepted by OnLoadList for the lifetime of this manager; nothing
        /// in this class removes entries, so it grows across all lists passed in.
        /// </summary>
        private readonly List<ISharePointObjectPendingAccessRequestCrawlerEntry> _allWebsAccessRequestsForSite = new List<ISharePointObjectPendingAccessRequestCrawlerEntry>();

        public AccessRequestsManager(CommitableCache<ISharePointObjectPendingAccessRequestCrawlerEntry> commitableCache)
        {
            _commitableCache = commitableCache;
        }

        public void OnLoadList(ClientList clientList)
        {
            var accessRequests = clientList.GetAccessRequests(clientList.List);
            if (accessRequests != null)
            {
                
                // Only Pending requests pass, and a request is dropped when the GUID parsed from
                // its SubsiteSpId equals the RequestedSharePointObjectSPGuid of any entry accepted
                // earlier; for example, once a Web-type request for subsite S is stored, later
                // requests whose SubsiteSpId is S are skipped. Guid.Parse throws on a malformed
                // id, and requests that map to null are discarded.
                var accessRequestEntries = accessRequests.Where(x => x.RequestStatus == AccessRequestStatusEnum.Pending)
                    .Where(x => (!_allWebsAccessRequestsForSite.Select(war => war.RequestedSharePointObjectSPGuid)
                        .Contains(Guid.Parse(x.ObjectIdentity.SubsiteSpId))))
                    .Select(x => mapAccessRequestToDbEntry(clientList.CurrentWeb, x)).Where(x => x != null).ToList();

                List<SharePointObjectPendingAccessRequestEntry> filteredBatch = new List<SharePointObjectPendingAccessRequestEntry>();
                // we can't have the same request twice (same request creator and same request site)
                // so if he has requested access multiple times we need to only use the latest one (from greatest to smallest date)
                foreach (var entry in accessRequestEntries.OrderByDescending(x => x.RequestDate))
                {
                    // Contains uses the IEquatable Equals below, which ignores RequestDate and
                    // Approver; because the loop runs newest first, the first entry for a web,
                    // principal and object wins, so principal 7 asking for list L on day 1 and day
                    // 3 keeps only day 3.
                    if (filteredBatch.Contains(entry) == false)
                        filteredBatch.Add(entry);
                }

                _allWebsAccessRequestsForSite.AddRange(filteredBatch);
                _commitableCache.AddItems(filteredBatch.Cast<ISharePointObjectPendingAccessRequestCrawlerEntry>().ToList());
            }
        }

        /// <summary>
        /// Web takes SubsiteSpId, List takes ListSpId, and ListItem and Folder share ListItemSpId;
        /// any other type throws. The switch runs before the RequestedForIdentifier check, so an
        /// unknown type throws even for a request that would be skipped.
        /// </summary>
        private SharePointObjectPendingAccessRequestEntry mapAccessRequestToDbEntry(ClientWeb clientWeb, 
            AccessRequestInfo info)
        {
            Guid objectIdentity;
            switch (info.ObjectIdentity.ObjectType)
            {
                case SharePointObjectTypeEnum.Web:
                    objectIdentity = Guid.Parse(info.ObjectIdentity.SubsiteSpId);
                    break;
                case SharePointObjectTypeEnum.List:
                    objectIdentity = Guid.Parse(info.ObjectIdentity.ListSpId);
                    break;
                case SharePointObjectTypeEnum.ListItem:
                case SharePointObjectTypeEnum.Folder:
                    objectIdentity = Guid.Parse(info.ObjectIdentity.ListItemSpId);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("objectType");
            }

            if (string.IsNullOrEmpty(info.RequestedForIdentifier))
                return null;

            // SharePointObjectSPGuid is the list's CurrentWeb ID, not the requested object;
            // RequestDate must hold a value or .Value throws.
            return new SharePointObjectPendingAccessRequestEntry
            {
                SharePointObjectSPGuid = clientWeb.ID,
                RequestedSharePointObjectSPGuid = objectIdentity,
                RequestedForPrincipalSharePointID = info.RequestedForUserId,
                RequestDate = info.RequestDate.Value,
                Approver = info.Approver
            };
        }

        private class SharePointObjectPendingAccessRequestEntry : ISharePointObjectPendingAccessRequestCrawlerEntry, IEquatable<SharePointObjectPendingAccessRequestEntry>
        {
            public Guid SharePointObjectSPGuid { get; set; }
            public int RequestedForPrincipalSharePointID { get; set; }
            public Guid RequestedSharePointObjectSPGuid { get; set; }
            public DateTime RequestDate { get; set; }
            public string Approver { get; set; }

            #region IEquatable for LINQ distinct

            public bool Equals(SharePointObjectPendingAccessRequestEntry other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                return this.SharePointObjectSPGuid.Equals(other.SharePointObjectSPGuid) &&
                       this.RequestedForPrincipalSharePointID == other.RequestedForPrincipalSharePointID &&
                       this.RequestedSharePointObjectSPGuid.Equals(other.RequestedSharePointObjectSPGuid);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                return Equals((SharePointObjectPendingAccessRequestEntry)obj);
            }

            /// <summary>
            /// Combines the same three fields Equals compares, so equal entries hash equally;
            /// unchecked lets the multiply by 397 wrap on overflow instead of throwing.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hash = this.SharePointObjectSPGuid.GetHashCode();
                    hash = (hash * 397) ^ this.RequestedForPrincipalSharePointID;
                    hash = (hash * 397) ^ this.RequestedSharePointObjectSPGuid.GetHashCode();

                    return hash;
                }
            }

            #endregion
        }
    }
}
