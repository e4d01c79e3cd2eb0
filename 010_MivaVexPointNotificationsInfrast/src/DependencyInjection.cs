/*
 * Registers the notifications module's parts in a Unity container. AddNotifications chains private
 * extension methods, each of which adds one group of registrations and returns the same container.
 * The groups are the module, the identity client, event and mediator handlers, queries, the
 * repository, the Teams clients and the notification service.
 */
using MivaVex.Point.Infrastructure.Shared;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification;
using MivaVex.Point.Notifications.Core.Notification.Commands.DispatchPendingNotifications;
using MivaVex.Point.Notifications.Core.Notification.Commands.SendNotification.MicrosoftTeams;
using MivaVex.Point.Notifications.Infrastructure.Clients.Identity;
using MivaVex.Point.Notifications.Infrastructure.Clients.TeamNotifications;
using MivaVex.Point.Notifications.Infrastructure.Configuration;
using MivaVex.Point.Notifications.Infrastructure.Notification;
using Unity;

namespace MivaVex.Point.Notifications.Infrastructure
{
    public static class DependencyInjection
    {
        /// <summary>
        /// Returns the container it was given, so the call can be chained with other registrations.
        /// </summary>
        public static IUnityContainer AddNotifications(this IUnityContainer container)
        {
            container.AddModule()
                .AddIdentity()
                .AddEvents()
                .AddQueries()
                .AddRepo()
                .AddTeamNotificationSupport()
                .AddServices();

            return container;
        }

        private static IUnityContainer AddModule(this IUnityContainer container)
        {
            // The module is registered as a singleton, so one NotificationsModule instance serves
            // every resolve.
            container.RegisterSingleton<INotificationsModule, NotificationsModule>();

            return container;
        }

        private static IUnityContainer AddEvents(this IUnityContainer container)
        {
            // Both calls receive an assembly, located through a type it contains, rather than a
            // list of types.
            container.RegisterIntegrationEvents(typeof(DispatchPendingNotificationsCommand).Assembly);

            container.RegisterMediatorHandlers(typeof(SendMicrosoftTeamsNotificationCommand).Assembly);

            return container;
        }

        private static IUnityContainer AddServices(this IUnityContainer container)
        {
            // RegisterType without a lifetime manager gives Unity's transient lifetime. Each
            // resolve therefore builds a new NotificationService and new instances of its clients.
            container.RegisterType<INotificationService, NotificationService>();

            return container;
        }

        private static IUnityContainer AddRepo(this IUnityContainer container)
        {
            container.RegisterType<INotificationRepository, NotificationRepository>();

            return container;
        }

        private static IUnityContainer AddQueries(this IUnityContainer container)
        {
            container.RegisterType<INotificationQueries, NotificationQueries>();

            return container;
        }

        private static IUnityContainer AddIdentity(this IUnityContainer container)
        {
            container.RegisterType<IIdentityClient, IdentityClient>();

            return container;
        }

        private static IUnityContainer AddTeamNotificationSupport(this IUnityContainer container)
        {
            // TeamsNotificationsClient depends on ITeamsAppIdentityContext, which is registered on
            // the next line. Unity resolves lazily, so this order is not required.
            container.RegisterType<ITeamsNotificationsClient, TeamsNotificationsClient>();
            container.RegisterType<ITeamsAppIdentityContext, TeamsAppIdentityContext>();

            return container;
        }
    }
}
