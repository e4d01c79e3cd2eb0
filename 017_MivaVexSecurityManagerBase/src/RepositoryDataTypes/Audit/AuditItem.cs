namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    /// <summary>
    /// One audit key of a row (a login name, a url, an id); view models keep only its Text.
    /// </summary>
    public class AuditItem
    {
        public string Text { get; set; }
    }
}
