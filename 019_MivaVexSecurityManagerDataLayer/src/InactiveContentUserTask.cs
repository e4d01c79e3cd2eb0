/*
 * Links an inactive content site review to one user, by review id and user id, with an optional
 * task id that points at a PointTask.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class InactiveContentUserTask
    {
        public int InactiveContentSiteReviewId { get; set; }
        public int UserId { get; set; }
        public int? TaskId { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual PointTask Task { get; set; }
        public virtual InactiveContentSiteReview InactiveContentSiteReview { get; set; }
    }
}
