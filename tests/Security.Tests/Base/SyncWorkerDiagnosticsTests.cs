/*
 * Checks how SyncWorkerDiagnostics turns install and last-success times into a status, with 48
 * hours as the limit.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.SyncWorkers;
using Xunit;

namespace Security.Tests.Base
{
    public class SyncWorkerDiagnosticsTests
    {
        [Fact]
        public void AWorkerWithoutSuccessFor48HoursIsNotWorking()
        {
            var installed = DateTime.UtcNow.AddDays(-10);
            // A last success 47 hours ago gives WorkingOk and 49 hours ago gives Issues, so the
            // 48-hour line falls between them.
            Assert.Equal(SyncWorkerStatusEnum.WorkingOk, SyncWorkerDiagnostics.CalculateSyncWorkerStatus(installed, DateTime.UtcNow.AddHours(-47)));
            Assert.Equal(SyncWorkerStatusEnum.Issues, SyncWorkerDiagnostics.CalculateSyncWorkerStatus(installed, DateTime.UtcNow.AddHours(-49)));
            // Never succeeded: judged from the installation time.
            Assert.Equal(SyncWorkerStatusEnum.WorkingOk, SyncWorkerDiagnostics.CalculateSyncWorkerStatus(DateTime.UtcNow.AddHours(-1), null));
            // With no success, a worker installed ten days ago is past the limit and has Issues.
            Assert.Equal(SyncWorkerStatusEnum.Issues, SyncWorkerDiagnostics.CalculateSyncWorkerStatus(installed, null));
        }
    }
}
