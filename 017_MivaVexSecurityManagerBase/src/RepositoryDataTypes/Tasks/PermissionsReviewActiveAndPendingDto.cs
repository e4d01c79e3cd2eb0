namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    /// <summary>
    /// A pending or running permissions review with the step its emails have reached.
    /// </summary>
    public class PermissionsReviewActiveAndPendingDto : PermissionsReviewDto
    {
        public int Status { get; set; }
        public int EmailStep { get; set; }
    }
}
