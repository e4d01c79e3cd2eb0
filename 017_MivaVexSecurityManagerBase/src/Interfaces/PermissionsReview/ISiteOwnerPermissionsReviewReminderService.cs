/*
 * Sends site-owner reminders for a pending review, either automatically through a supplied
 * IEmailSender or manually, given the sending principal's id and a UTC send time.
 */
using MivaVex.SecurityManager.Base.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces.PermissionsReview
{
    public interface ISiteOwnerPermissionsReviewReminderService
    {
        Task SendAutomaticRemindersToSiteOwners(PermissionsReviewDto pendingReview, IEmailSender emailSender);
        Task SendManualRemindersToSiteOwners(PermissionsReviewDto pendingReview, int manualReminderSentByPrincipalId, System.DateTime reminderSentDateTimeTimeUtc);
    }
}
