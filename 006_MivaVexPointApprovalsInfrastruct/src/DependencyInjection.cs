/*
 * Registers the approvals services in a Unity container through a chain of private extension
 * methods, each of which returns the same container. The module is registered as a singleton, and
 * the other services use plain RegisterType, which Unity resolves with its default transient
 * lifetime. At the end, mediator handlers, fluent validators and integration events are picked up
 * by scanning the assembly that contains PublishApprovalPolicyCommand.
 */
using System.Reflection;
using MivaVex.Point.Approvals.Application;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.PublishApprovalPolicy;
using MivaVex.Point.Approvals.Application.ApprovalRequests;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Application.Notifications;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies.ApproverRequirements;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Infrastructure.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Infrastructure.Application.ApprovalRequests;
using MivaVex.Point.Approvals.Infrastructure.Application.Notifications;
using MivaVex.Point.Approvals.Infrastructure.Clients.Identity;
using MivaVex.Point.Approvals.Infrastructure.Database.Repositories;
using MivaVex.Point.Approvals.Infrastructure.Domain.ApprovalRequests;
using MivaVex.Point.Infrastructure.Shared;
using Unity;

namespace MivaVex.Point.Approvals.Infrastructure
{
    public static class DependencyInjection
    {
        /// <summary>
        /// This is the only public entry point. It returns the container it was given, so a host
        /// can keep chaining registrations.
        /// </summary>
        public static IUnityContainer AddApprovals(this IUnityContainer container)
        {
            container
                .addModule()
                .addIdentity()
                .addApproverRequirements()
                .addRepos()
                .addQueries()
                .addFactories()
                .addUserNotifications()
                .RegisterMediatorHandlers(typeof(PublishApprovalPolicyCommand).Assembly)
                .RegisterFluentValidators(typeof(PublishApprovalPolicyCommand).Assembly)
                .RegisterIntegrationEvents(typeof(PublishApprovalPolicyCommand).Assembly);
            return container;
        }

        private static IUnityContainer addIdentity(this IUnityContainer container)
        {
            // ApproverResolutionService needs IIdentityClient, so this registration is what lets
            // it be resolved.
            container.RegisterType<IIdentityClient, IdentityClient>();
            return container;
        }

        private static IUnityContainer addQueries(this IUnityContainer container)
        {
            container.RegisterType<IApprovalPolicyQueries, ApprovalPolicyQueries>();
            container.RegisterType<IApprovalRequestQueries, ApprovalRequestQueries>();
            return container;
        }
    
        private static IUnityContainer addFactories(this IUnityContainer container)
        {
            container.RegisterType<IApproverRequirementFactory, DefaultApproverRequirementFactory>();
            return container;
        }

        private static IUnityContainer addRepos(this IUnityContainer container)
        {
            // To resolve these repositories, UnitOfWork and IEntityIdentityGeneratorCache must
            // also be resolvable from this container, because their constructors take them.
            container.RegisterType<IApprovalPolicyRepository, Database.Repositories.ApprovalPolicyRepository>();
            container.RegisterType<IApprovalRequestRepository, Database.Repositories.ApprovalRequestRepository>();
            container.RegisterType<IApprovalPolicyIdentityService, ApprovalPolicyIdentityService>();
            container.RegisterType<IApprovalRequestIdentityService, ApprovalRequestIdentityService>();
            return container;
        }

        private static IUnityContainer addModule(this IUnityContainer container)
        {
            // A singleton gives one ApprovalsModule per container, and every command and query is
            // dispatched through the container that was handed to its base class.
            container.RegisterSingleton<IApprovalsModule, ApprovalsModule>();
            return container;
        }
    
        private static IUnityContainer addApproverRequirements(this IUnityContainer container)
        {
            // The resolution service is registered here, separately from the repositories, and is
            // resolved fresh on each request.
            container.RegisterType<IApproverResolutionService, ApproverResolutionService>();
            return container;
        }
        
        private static IUnityContainer addUserNotifications(this IUnityContainer container)
        {
            container.RegisterType<IUserNotificationService, UserNotificationsService>();
            return container;
        }
    }
}
