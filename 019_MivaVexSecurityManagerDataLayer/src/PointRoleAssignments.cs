/*
 * Assigns a role to a principal by id. It has navigations to the role and the principal, plus a
 * separate collection of principals that the constructor starts empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class PointRoleAssignments
    {
        public PointRoleAssignments()
        {
            this.Principals = new HashSet<Principal>();
        }

        public int Id { get; set; }
        public int PointRoleId { get; set; }
        public int PrincipalId { get; set; }

        public virtual PointRole PointRoles { get; set; }
        /// <summary>
        /// Principal is a single reference and Principals is a collection of the same type, so they
        /// are different relationships.
        /// </summary>
        public virtual Principal Principal { get; set; }
        public virtual ICollection<Principal> Principals { get; set; }
    }
}
