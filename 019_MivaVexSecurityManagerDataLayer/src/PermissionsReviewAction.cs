/*
 * Connects a permissions review, a site collection and a user action log entry through three
 * integer ids and three navigation properties, and holds no other data.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PermissionsReviewAction
    {
        public int ActionId { get; set; }
        public int PermissionsReviewId { get; set; }
        public int SiteId { get; set; }
    
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual PermissionReview PermissionReview { get; set; }
        public virtual UserActionLogs UserActionLog { get; set; }
    }
}
