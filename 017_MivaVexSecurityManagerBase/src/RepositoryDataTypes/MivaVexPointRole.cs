namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A role of the product's role-based security; site-level roles apply to chosen sites only.
    /// </summary>
    public class MivaVexPointRole
    {
        public int Id { get; set; }
        public bool IsSiteLevel { get; set; }
        public bool IsDisabled { get; set; }
    }
}
