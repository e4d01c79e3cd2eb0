/*
 * Creates a report object of the requested type from the factory, loads its data with the given
 * filters, security context and cancellation token, and returns that same instance. Known domain
 * exceptions are rethrown unchanged so callers can react to each kind. These cover cancellation,
 * permissions, Graph groups and teams, token UI prompts, OneDrive, MFA, tenant settings, admin
 * rights, Voyager connections and unsupported reports. A SqlException becomes a cancellation if
 * the token was already cancelled. Otherwise it is logged, tracked and wrapped in
 * CustomSqlException. Any other exception is logged, tracked and replaced by a plain
 * ReportGenerationException.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Exceptions.MFALoad;
using MivaVex.SecurityManager.Business.Exceptions.ReportGeneration;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.ReportFactory;
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.SPO.Graph.Exceptions;
using MivaVex.SecurityManager.SPO.Exceptions;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.Point.Voyager.Exceptions;


namespace MivaVex.SecurityManager.Reports.ReportGenerator
{
    public class ReportGenerator: IReportGenerator
    {
        private readonly IReportFactory _reportFactory;

        public ReportGenerator(IReportFactory reportFactory)
        {
            _reportFactory = reportFactory;
        }

        public async Task<IReport> GenerateReport(
                                                    ReportTypeEnum reportType,
                                                    IFilters filters,
                                                    IPointSecurityContext securityContext,
                                                    CancellationToken cancellationToken)
        {
            // Any new pass-through exception type must get its own clause above the SqlException
            // and Exception clauses. Otherwise it falls into the generic handler and reaches
            // callers as ReportGenerationException.
            try
            {
                // A fresh report instance is requested for each call, and that instance holds the
                // loaded data that is returned.
                var report = _reportFactory.GetReport(reportType);
                await report.LoadReportData(filters, securityContext, cancellationToken);
                return report;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (LiveUserActionPermissionException)
            {
                throw;
            }
            catch (PermissionReportDataException)
            {
                throw;
            }
            catch (GraphGroupNotFoundException)
            {
                throw;
            }
            catch (GraphTeamNotFoundException)
            {
                throw;
            }
            catch (GraphTeamUnauthorizedException)
            {
                throw;
            }
            catch (AccessTokenUIRequiredException)
            {
                throw;
            }
            catch (AggregateException e) when (e.InnerException is AccessTokenUIRequiredException)
            {
                throw;
            }
            catch (OneDriveResultNotFoundException)
            {
                throw;
            }
            catch (OneDriveUserNotFoundException)
            {
                throw;
            }
            catch (MFAReportBaseException)
            {
                throw;
            }
            catch (TeamTenantSettingsNotAvailableException)
            {
                throw;
            }
            catch (NotGlobalAdministratorException)
            {
                throw;
            }
            catch (UnauthorizedReportGenerationException)
            {
                throw;
            }
            catch (VoyagerConnectionUnauthorizedException)
            {
                throw;
            }
            catch (VoyagerConnectionFailureException)
            {
                throw;
            }
            catch (VoyagerServiceException)
            {
                throw;
            }
            catch (ReportNotSupportedExceptionBase)
            {
                throw;
            }
            catch (SqlException e)
            {
                // A cancelled query can surface as a SqlException. Checking the token turns it
                // into an OperationCanceledException, keeps the SQL error as the inner exception,
                // and skips logging.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException("Report generation was canceled by user.", e);
                }

                LogManager.WriteException(e);
                ApplicationInsightsMonitor.Monitor.TrackException(e);
                // The original SqlException is wrapped after it is logged and sent to telemetry.
                throw new WorkerUtils.Database.CustomSqlException(e);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);                
                ApplicationInsightsMonitor.Monitor.TrackException(e);
                // The new exception carries no inner exception, so the original details exist only
                // in the log and in telemetry.
                throw new ReportGenerationException();
            }
        }
    }
}
