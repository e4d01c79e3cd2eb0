/*
 * Defines a role with a name and three flags for site level, custom and disabled, and holds its
 * base permissions and assignments. The constructor starts both collections empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PointRole
    {
        public PointRole()
        {
            this.PointBasePermissions = new HashSet<PointBasePermission>();
            this.PointRoleAssignments = new HashSet<PointRoleAssignments>();
        }
        
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The three flags are independent booleans, and this class enforces no combination among
        /// them.
        /// </summary>
        public bool IsSiteLevel { get; set; }
        public bool IsCustom { get; set; }
        public bool IsDisabled { get; set; }

        public virtual ICollection<PointBasePermission> PointBasePermissions { get; set; }
        public virtual ICollection<PointRoleAssignments> PointRoleAssignments { get; set; }
    }
}
