/*
 * Two license-assignment shapes keyed by user. The second adds account-enabled and deleted flags,
 * and SkuId is nullable in both.
 */
using System;

namespace MivaVex.SecurityManager.Office365UsersWorker.Model
{
    class UserLicenseAssignmentDTO
    {
        public Guid UserID { get; set; }

        public Guid? SkuId { get; set; }
    }

    class UserLicenseAssignment
    {
        public Guid UserID { get; set; }

        public Guid? SkuId { get; set; }

        public bool? AccountEnabled { get; set; }

        public bool IsDeleted { get; set; }
    }
}
