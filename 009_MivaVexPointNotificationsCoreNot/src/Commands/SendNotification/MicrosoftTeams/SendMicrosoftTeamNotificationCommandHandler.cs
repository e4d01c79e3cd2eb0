/*
 * Turns a Teams send-notification command into notification content for the shared base handler,
 * which receives the repository, module and unit of work through this constructor.
 */
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;

namespace MivaVex.Point.Notifications.Core.Notification.Commands.SendNotification.MicrosoftTeams
{
	internal class SendMicrosoftTeamNotificationCommandHandler : SendNotificationBaseCommandHandler<SendMicrosoftTeamsNotificationCommand>
	{
		public SendMicrosoftTeamNotificationCommandHandler(
			INotificationRepository notificationRepository, 
			INotificationsModule module,
			IUnitOfWork unitOfWork) 
			: base(notificationRepository, module, unitOfWork)
		{

		}

		public override NotificationTypeEnum NotificationType => NotificationTypeEnum.MicrosoftTeams;
		public override Task<NotificationContentBase> MapNotificationContent(SendMicrosoftTeamsNotificationCommand command)
		{
			// Content is assembled in one fluent chain from the command's tenant, recipient,
			// activity type, topic, preview, linked entity and parameters.
			var content = MicrosoftTeamsNotificationBuilder
				.Create(command.TenantId, command.RecipientId, command.ActivityType)
				.WithTopic(command.Topic)
				.WithPreview(command.PreviewText)
				.WithLinkedEntity(command.EntityId, command.EntityLabel, command.SubEntityId, command.SubEntityLabel)
				.WithParameters(command.ParameterValues.ToArray())
				.Build();

			// Building is synchronous, so the content is wrapped in an already-completed task.
			return Task.FromResult<NotificationContentBase>(content);
		}
	}
}
