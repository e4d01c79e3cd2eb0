/*
 * Minimal user record: a database ID and a name.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UserBasicData
    {
        public int DatabaseId { get; set; }
        public string Name { get; set; }
    }
}
