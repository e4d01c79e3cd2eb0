namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// Additional data of a permissions review task, keyed by the task id.
    /// </summary>
    public class PermissionsReviewTaskDbReturn
    {
        public int Id { get; set; }
    }
}
