/*
 * Supports tracking SharePoint client traffic and choosing how much to load.
 * ClientContextRequestsStats holds request and byte counters whose snapshots can be subtracted to
 * give the traffic of a span of work, and SharePointClientProfileScope sets a per-thread load
 * profile for the length of a using block.
 */
using Microsoft.SharePoint.Client;
using System;

namespace MivaVex.SecurityManager.SPO
{
    public class ClientContextRequestsStats
    {
        public int RequestsCount { get; set; }

        public long BytesRequests { get; set; }

        public long BytesResponses { get; set; }

        public ClientContextRequestsStats Copy()
        {
            return new ClientContextRequestsStats { RequestsCount = this.RequestsCount, BytesRequests = this.BytesRequests, BytesResponses = this.BytesResponses };
        }

        /// <summary>
        /// Subtraction is member-wise, so a Copy taken before some work, subtracted from a later
        /// snapshot, gives the delta: 12 requests minus 10 gives 2.
        /// </summary>
        public static ClientContextRequestsStats operator -(ClientContextRequestsStats a, ClientContextRequestsStats b)
        {
            return new ClientContextRequestsStats { RequestsCount = a.RequestsCount - b.RequestsCount, BytesRequests = a.BytesRequests - b.BytesRequests, BytesResponses = a.BytesResponses - b.BytesResponses };
        }
    }

    public class SharePointClientProfileScope : IDisposable
    {
        /// <summary>
        /// Each thread has its own value, which is null until a scope is created on that thread, so
        /// LoadProfile reads as Full there.
        /// </summary>
        [ThreadStatic]
        private static Enums.ClientLoadProfileEnum? _loadProfile;

        public SharePointClientProfileScope(SecurityManager.SPO.Enums.ClientLoadProfileEnum loadProfile)
        {
            _loadProfile = loadProfile;
        }

        public static Enums.ClientLoadProfileEnum LoadProfile
        {
            get
            {
                if (_loadProfile != null)
                    return _loadProfile.Value;
                else
                    return Enums.ClientLoadProfileEnum.Full;
            }
        }

        /// <summary>
        /// Sets the profile to Full, not back to the value it held before this scope.
        /// </summary>
        public void Dispose()
        {
            _loadProfile = Enums.ClientLoadProfileEnum.Full;
        }
    }
}
