/*
 * Sends the review-started mail for one tenant, taking both its int id and its Guid, the due date,
 * the created tasks and the email sender.
 */
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.Email;
using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces.PermissionsReview
{
    public interface ISiteOwnerPermissionsReviewTemplateService
    {
        Task SendPermissionsReviewStartedMail(int tenantId, Guid tenantGuid, DateTime reviewDueDate, PermissionsReviewTaskCreationResult createdTasks, IEmailSender emailSender);
    }
}
