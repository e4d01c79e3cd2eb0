namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    /// <summary>
    /// Names a permissions review for a user: Id is a permissions review id when
    /// IsPermissionsReviewId is true, otherwise a task id.
    /// </summary>
    public class PermissionsReviewInfo
    {
        public PermissionsReviewInfo(int id, int userId, bool isPermissionsReviewId)
        {
            Id = id;
            UserId = userId;
            IsPermissionsReviewId = isPermissionsReviewId;
        }

        public int Id { get; }
        public int UserId { get; }
        public bool IsPermissionsReviewId { get; }
    }
}
