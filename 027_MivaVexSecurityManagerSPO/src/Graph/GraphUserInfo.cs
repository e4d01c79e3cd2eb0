/*
 * Minimal user record pairing an id with a display name and implementing IUserInfo through its
 * constructor-set properties.
 */
namespace MivaVex.SecurityManager.SPO.Graph
{
    public class GraphUserInfo : IUserInfo
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }

        public GraphUserInfo(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }
    }
}
