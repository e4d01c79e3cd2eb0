/*
 * Lookup entity naming a kind of SharePoint object, together with the site objects of that kind.
 * The collection starts empty for new instances.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SharePointObjectType
    {
        public SharePointObjectType()
        {
            this.SharePointSiteObjects = new HashSet<SharePointSiteObject>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<SharePointSiteObject> SharePointSiteObjects { get; set; }
    }
}
