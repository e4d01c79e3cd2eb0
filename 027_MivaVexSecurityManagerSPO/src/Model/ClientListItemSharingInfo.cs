/*
 * Pairs a list item with its sharing links, built either from client-object sharing information or
 * from the deserialized sharing-template data; once construction succeeds, SharingLinks is never
 * null.
 */
using Microsoft.SharePoint.Client;
using System.Collections.Generic;
using System.Linq;


namespace MivaVex.SecurityManager.SPO.Model
{
    public class ClientListItemSharingInfo
    {
        public ClientListItem Item { get; }

        public List<ClientSharingLinkInfo> SharingLinks { get; }

        internal ClientListItemSharingInfo(ClientListItem item, ObjectSharingInformation sharingInfo)
        {
            this.Item = item;
            // A null sharingInfo gives an empty list instead of a null property.
            this.SharingLinks = sharingInfo?.SharingLinks.Select(x => new ClientSharingLinkInfo(x)).ToList() ?? new List<ClientSharingLinkInfo>();

        }

        public ClientListItemSharingInfo(ClientListItem item, GetSharingInformationData sharingInfo)
        {
            this.Item = item;
            // Any null step in this chain gives an empty list; entries that are null, lack
            // linkDetails, or have its null attribute set to true are dropped.
            this.SharingLinks = sharingInfo?.content?.properties?.sharingLinkTemplates?.templates?.element
                                            ?.Where(x => x?.linkDetails != null && !x.linkDetails.@null)
                                            .Select(x => new ClientSharingLinkInfo(x)).ToList()
                                   ?? new List<ClientSharingLinkInfo>();
        }
    }
}
