/*
 * Holds the fields both admin emails share, namely admin name, request date and main link, on top
 * of the summary counts.
 */
using System;

namespace MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.Admin.Models
{
    public class AdminPermissionsReviewBaseTemplateData : PermissionsReviewSummaryCountsTemplateData
    {
        public string AdminName { get; set; }
        
        public DateTime RequestDate { get; set; }
        
        public string LinkToPointPath { get; set; }
    }
}
