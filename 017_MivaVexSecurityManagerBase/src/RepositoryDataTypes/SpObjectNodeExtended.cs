namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A structure node that also tells whether it has children, for lazily loaded trees.
    /// </summary>
    public class SpObjectNodeExtended : SharePointObjectNode
    {
        public bool HasChildren { get; set; }
    }
}
