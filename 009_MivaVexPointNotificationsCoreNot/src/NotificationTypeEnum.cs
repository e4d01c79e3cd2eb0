/*
 * Kinds of notification; Microsoft Teams is the only member.
 */
namespace MivaVex.Point.Notifications.Core.Notification
{
    public enum NotificationTypeEnum
    {
        MicrosoftTeams = 1,
    }
}
