/*
 * Loads and saves notification domain objects through an Entity Framework context, converting them
 * to and from the data-layer notification type with the mapper built in initMapper. New
 * identifiers come from a database sequence via the base class and identity cache.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.Point.Notifications.Infrastructure.Notification
{

    internal class NotificationRepository : RepositoryBase<Core.Notification.Notification, SecurityManager.DataLayer.Notification>, INotificationRepository
    {
        #region OVERRIDES

        protected override string identitySequenceName { get => "[Notifications].[NotificationsSequence]"; }
        protected override int identityBucketSize { get => 10; }
        protected override EfDomainEntityMapper<Core.Notification.Notification, SecurityManager.DataLayer.Notification> initMapper()
        {
            return new NotificationMapper(_unitOfWork);
        }
        #endregion

        #region CTORS

        public NotificationRepository(UnitOfWork unitOfWork, IEntityIdentityGeneratorCache entityIdentityGeneratorCache) : base(unitOfWork, entityIdentityGeneratorCache)
        {
        }

        #endregion

        #region PUBLIC METHODS

        public async Task<Core.Notification.Notification> GetById(NotificationId id)
        {
            return await this.getById(id, x => x.ID == id.Value, null);
        }

        public async Task<IEnumerable<Core.Notification.Notification>> GetAllPendingNotifications()
        {
            // The state filter runs in the database when ToListAsync awaits. The mapping Select is
            // lazy, so each enumeration of the result maps the rows again. The cast throws if the
            // unit of work's context is not SSMEntities.
            return (await ((SSMEntities)_unitOfWork.DbContext).Notifications.Where(x => x.State == (int)NotificationStateEnum.DispatchPending).ToListAsync()).Select(x => mapper.MapToDomainEntity(x));
        }


        public NotificationId GenerateNextId()
        {
            // Wraps the base class's next sequence value in a NotificationId.
            return NotificationId.Of(base.generateNextId());
        }

        /// <summary>
        /// These explicit implementations are reachable only through an INotificationRepository
        /// reference and forward to the base Add and Update.
        /// </summary>
        void INotificationRepository.Add(Core.Notification.Notification entity) => base.Add(entity);
        void INotificationRepository.Update(Core.Notification.Notification entity) => base.Update(entity);

        #endregion
    }
}
