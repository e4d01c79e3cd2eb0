namespace MivaVex.SecurityManager.Repository.Identity
{
    /// <summary>
    /// A permission of a Microsoft API, by its name (the scope or role value) and its id.
    /// </summary>
    public class OAuthPermission
    {
        public string Name { get; }
        public string Id { get; }

        public OAuthPermission(string name, string id)
        {
            Name = name;
            Id = id;
        }
    }
}
