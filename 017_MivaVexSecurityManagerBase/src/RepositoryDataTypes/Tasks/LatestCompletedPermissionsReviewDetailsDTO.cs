/*
 * Holds the comment, display name and completion date of the latest completed permissions review.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class LatestCompletedPermissionsReviewDetailsDTO
    {
        public string Comment { get; set; }

        public string DisplayName { get; set; }

        public DateTime CompletedDate { get; set; }
    }
}
