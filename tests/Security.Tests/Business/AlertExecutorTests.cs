/*
 * Runs AlertExecutor for id 7 with two enabled alert instances, where creating one of them throws.
 * It checks that the other still runs and that exactly one history entry is stored. The working
 * alert builds an audit query. A real CosmosAuditService runs that query against a mocked
 * repository that returns one entry. ProcessAuditData turns the entry into history with one user,
 * and the principal service maps that user to id 5. InsertExecutedAlerts captures the entries. The
 * mail manager returns empty lists, so no mail is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Business.Alerts;
using MivaVex.SecurityManager.Business.Alerts.Attributes;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Alerts.Utils;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Services.Contracts;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class AlertExecutorTests
    {
        // An enabled alert whose type the factory cannot create fails on its own; the other
        // alert still runs and its history is stored.
        [Fact]
        public void AlertThatCannotBeCreatedDoesNotStopTheOthers()
        {
            // This instance's type is the one the factory is set up to throw for.
            var unknown = new AlertInstanceDTO { Id = 1, Type = AlertTypeEnum.ChangedSharingPolicy, IsEnabled = true };
            var known = new AlertInstanceDTO { Id = 2, Type = AlertTypeEnum.SiteAdminChanges, IsEnabled = true };

            var alert = new Mock<IAlert>();
            alert.Setup(a => a.AlertInstance).Returns(known);
            // The query has an empty CreationTime range, enough for CosmosAuditService to build a
            // query from it.
            alert.Setup(a => a.CreateAuditQuery(It.IsAny<IAlertContext>()))
                .Returns(new BaseQueryableProperties { CreationTime = new QueryableRange<DateTime>() });
            // Returns one history result whose single AuditData user is the name the principal
            // service maps to 5.
            alert.Setup(a => a.ProcessAuditData(It.IsAny<List<CosmosAuditLogQueryResultEntry>>(), It.IsAny<IAuditDataMapper>(), It.IsAny<IAlertContext>()))
                .Returns(new ProcessedAuditDataResult(1, new AlertHistoryQueryable(), new List<AuditData> { new AuditData { UserId = "ann@contoso.com" } }));
            alert.Setup(a => a.GetAlertInfo()).Returns(new AlertInfoAttribute(known.Type, AlertScopeEnum.Site, AlertCategoryEnum.SharingActivities));
            var factory = new Mock<IAlertFactory>();
            // Creating the first instance throws ArgumentOutOfRangeException; the executor must
            // carry on with the second.
            factory.Setup(f => f.CreateAlert(unknown.Type, unknown)).Throws(new ArgumentOutOfRangeException("Unknown alert."));
            factory.Setup(f => f.CreateAlert(known.Type, known)).Returns(alert.Object);

            List<NewAlertHistoryEntry> stored = null;
            var alertService = new Mock<IAlertService>();
            alertService.Setup(s => s.GetAllAlertInstances(7)).ReturnsAsync(new[] { unknown, known });
            // Copies the entries into a list so they can be checked after Execute returns.
            alertService.Setup(s => s.InsertExecutedAlerts(It.IsAny<IEnumerable<NewAlertHistoryEntry>>()))
                .Callback<IEnumerable<NewAlertHistoryEntry>>(h => stored = h.ToList())
                .ReturnsAsync(new List<NewAlertHistoryResultEntry>());
            var mailManager = new Mock<IAlertMailManager>();
            // Trimming leaves no triggered alerts, so the mail step gets nothing to send.
            mailManager.Setup(m => m.TrimAlertsThatAreThrottled(It.IsAny<List<TriggeredAlerts>>())).ReturnsAsync(new List<TriggeredAlerts>());
            mailManager.Setup(m => m.CreateAlertMailInfos(It.IsAny<Guid>(), It.IsAny<List<TriggeredAlerts>>(), It.IsAny<IEnumerable<NewAlertHistoryResultEntry>>()))
                .ReturnsAsync(new List<TriggeredAlertMailInfo>());
            var principalService = new Mock<IPrincipalService>();
            // Maps the audit user name to principal 5, the source of PerformedByPrincipalId.
            principalService.Setup(p => p.GetPrincipalIdsForUsernames(7, It.IsAny<List<string>>()))
                .ReturnsAsync(new Dictionary<string, int> { { "ann@contoso.com", 5 } });
            var auditLogRepository = new Mock<ICosmosAuditLogRepository>();
            // Any query returns one entry.
            auditLogRepository.Setup(r => r.FindEntries(It.IsAny<Microsoft.Azure.Cosmos.QueryDefinition>(), It.IsAny<CancellationToken>(), It.IsAny<int?>()))
                .ReturnsAsync(new List<CosmosAuditLogQueryResultEntry> { new CosmosAuditLogQueryResultEntry() });

            // The audit service is real apart from its repository and field selector factory, with
            // null for its first two arguments; Execute gets an empty export list.
            new AlertExecutor(7, Guid.NewGuid(), factory.Object, Mock.Of<IAuditDataMapper>(), alertService.Object, mailManager.Object,
                    Mock.Of<IAlertContextFactory>(), principalService.Object, Mock.Of<IAnalyticsMonitor>(),
                    new CosmosAuditService(null, null, auditLogRepository.Object, Mock.Of<IFieldSelectorFactory>()), Mock.Of<IApplicationTelemetryService>())
                .Execute(Guid.NewGuid(), new List<AuditBlobExportData>());

            // Exactly one entry is stored, and it belongs to alert 2, the one that could be
            // created.
            var entry = Assert.Single(stored);
            Assert.Equal(2, entry.AlertId);
            Assert.Equal(5, entry.PerformedByPrincipalId);
        }
    }
}
