/*
 * Holds an external-user count for one connected site collection.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class ConnectedSiteCollectionMetrics
    {
        public int ID { get; set; }
        public int NumberOfExteranalUsers { get; set; }

        public virtual ConnectedSiteCollection ConnectedSiteCollections { get; set; }
    }
}
