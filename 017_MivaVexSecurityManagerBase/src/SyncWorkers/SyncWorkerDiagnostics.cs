/*
 * Derives a worker's health status from two optional timestamps, using a 48-hour window. A
 * recorded successful run always decides the result. The installation time is consulted only when
 * no run exists, and when both are missing the status is WorkingOk.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.SyncWorkers
{
    public static class SyncWorkerDiagnostics
    {
        public static SyncWorkerStatusEnum CalculateSyncWorkerStatus(DateTime? firstInstallationTime, DateTime? lastSuccessfulRunTime)
        {
            // Window in hours. An elapsed time of exactly 48 hours already counts as NotWorking,
            // because the comparison is strict.
            const int timeInHoursTillInstallationEnd = 48;
            bool hasSuccessfulRun = lastSuccessfulRunTime != null;
            bool isFirstInstallation = firstInstallationTime != null;

            if (hasSuccessfulRun)
            {
                // ToUniversalTime treats Unspecified-kind values as local time before subtracting
                // them from UtcNow. A last success 50 hours ago gives NotWorking even if
                // installation was one hour ago.
                var dif = DateTime.UtcNow - lastSuccessfulRunTime.Value.ToUniversalTime();
                return dif.TotalHours < timeInHoursTillInstallationEnd ? SyncWorkerStatusEnum.WorkingOk : SyncWorkerStatusEnum.NotWorking;
            }
            else if (isFirstInstallation)
            {
                // When there is no run yet, a worker installed 30 hours ago is still WorkingOk and
                // one installed 49 hours ago is NotWorking.
                var dif = DateTime.UtcNow - firstInstallationTime.Value.ToUniversalTime();
                return dif.TotalHours < timeInHoursTillInstallationEnd ? SyncWorkerStatusEnum.WorkingOk : SyncWorkerStatusEnum.NotWorking;
            }

            return SyncWorkerStatusEnum.WorkingOk;
        }
    }
}
