namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// One detail row of a user action log; Details holds its JSON.
    /// </summary>
    public class UserActionDetail
    {
        public int Id { get; set; }
        public int ActionLogId { get; set; }
        public string Details { get; set; }
    }
}
