namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// List base templates the loaders treat apart.
    /// </summary>
    internal enum ClientBaseTemplate
    {
        DiscussionBoard = 108
    }
}
