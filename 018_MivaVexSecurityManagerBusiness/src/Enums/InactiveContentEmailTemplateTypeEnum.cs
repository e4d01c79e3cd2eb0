/*
 * Picks one of three inactive-content email templates, numbered 0–2, with NewTaskCreatedTemplate
 * as the default.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum InactiveContentEmailTemplateTypeEnum
    {
        NewTaskCreatedTemplate = 0,
        FirstReminderTemplate = 1,
        LastReminderTemplate = 2,
    }
}
