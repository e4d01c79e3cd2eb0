/*
 * Holds one license identifier, the SKU part number, for a user.
 */
namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    internal class UserLicense
    {
        public string SkuPartNumber { get; set; }
    }
}
