/*
 * Links a role to one base permission through a pair of ids, and only the role side has a
 * navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PointBasePermission
    {
        public int PointRoleId { get; set; }
        public int BasePermissionId { get; set; }
    
        public virtual PointRole PointRole { get; set; }
    }
}
