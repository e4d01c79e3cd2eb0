/*
 * Converts between the domain Notification and its database row. The notification content is
 * stored as JSON in the row's Content column. The numeric Type column chooses which concrete
 * content class the JSON is read back into, so the two mapping methods must agree on type and
 * content.
 */
using System;
using Newtonsoft.Json;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;

namespace MivaVex.Point.Notifications.Infrastructure.Notification
{
    class NotificationMapper : EfDomainEntityMapper<Core.Notification.Notification, MivaVex.SecurityManager.DataLayer.Notification>
    {
        public NotificationMapper(UnitOfWork unitOfWork): base(unitOfWork)
        {
        }

        /// <summary>
        /// Only the Microsoft Teams type has a mapping. Any other stored type makes reading the row
        /// throw ArgumentException.
        /// </summary>
        private NotificationContentBase deserializeContent(MivaVex.SecurityManager.DataLayer.Notification dto)
        {
            switch ((NotificationTypeEnum)dto.Type)
            {
                case NotificationTypeEnum.MicrosoftTeams:
                    return JsonConvert.DeserializeObject<MicrosoftTeamsNotification>(dto.Content);
                default:
                    throw new ArgumentException("Mapping not defined");
            }
        }

        public override Core.Notification.Notification MapToDomainEntity(MivaVex.SecurityManager.DataLayer.Notification dto)
        {
            // Type and State are stored as ints and cast straight to their enums.
            return new Core.Notification.Notification(NotificationId.Of(dto.ID), (NotificationTypeEnum)dto.Type,
                (NotificationStateEnum)dto.State, deserializeContent(dto), dto.RequestedOn, dto.TenantID, dto.RetryCount,
                dto.ErrorMsg);
        }

        /// <summary>
        /// The error message is written back, so an error set on the domain entity is
        /// persisted through this mapper.
        /// </summary>
        public override void MapToEfDto(Core.Notification.Notification domainEntity, MivaVex.SecurityManager.DataLayer.Notification dto)
        {
            dto.ID = domainEntity.Id.Value;
            dto.RetryCount = domainEntity.RetryCount;
            dto.State = (int)domainEntity.NotificationState;
            dto.ErrorMsg = domainEntity.ErrorMsg;
            dto.TenantID = domainEntity.TenantId;
            dto.RequestedOn = domainEntity.RequestedOn;
            dto.Type = (int)domainEntity.NotificationType;

            // SerializeObject writes the content's runtime properties without type metadata. That
            // is why deserializeContent relies on the Type column to pick the class.
            dto.Content = JsonConvert.SerializeObject(domainEntity.Content);
        }
    }
}
