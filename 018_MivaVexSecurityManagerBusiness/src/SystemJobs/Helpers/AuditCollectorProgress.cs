/*
 * Holds the progress counters of an audit collection run, nested as tenants, then loading steps
 * within a tenant, then blobs within a step. NewTenantStep starts a tenant and zeroes the loading
 * step. NewWorkloadStep starts a step and zeroes the blob counters, and UpdateTotalBlobsCount sets
 * the blob total once it is known. None of these methods reset EventsProcessed, so it accumulates
 * across the whole run.
 */
using System;

namespace MivaVex.SecurityManager.Business.SystemJobs.Helpers
{
    public class AuditCollectorProgress
    {
        public DateTime StartTime { get; set; }

        public int CurrentTenantStep { get; set; }
        public string CurrentTenantName { get; set; }
        public int TenantsTotal { get; set; }

        public int CurrentLoadingStep { get; set; }
        public string LoadingStepName { get; set; }
        public int LoadingStepsTotal { get; set; }

        public int BlobsTotal { get; set; }
        /// <summary>
        /// BlobsProcessed and EventsProcessed are public fields rather than properties, so unlike
        /// the properties around them they can be passed by ref.
        /// </summary>
        public int BlobsProcessed;
        
        public int EventsProcessed;

        public AuditCollectorProgress()
        {
            StartTime = DateTime.Now;
            BlobsProcessed = 0;
            BlobsTotal = 0;
            CurrentLoadingStep = 0;
            EventsProcessed = 0;
            LoadingStepName = "";
            CurrentTenantName = "";
            CurrentTenantStep = 0;
            TenantsTotal = 0;
            LoadingStepsTotal = 0;
        }

        public void NewTenantStep(string tenantName)
        {
            CurrentTenantName = tenantName;
            CurrentTenantStep = CurrentTenantStep + 1;
            CurrentLoadingStep = 0;
            LoadingStepName = "";
        }

        public void NewWorkloadStep(string auditType)
        {
            // Only the text after the last dot is kept, so "A.B.Workload" gives "Workload"; a name
            // without dots is kept whole, and an empty name gives an empty step name.
            var splittedNames = auditType.Split('.');
            string workload = splittedNames[splittedNames.Length - 1];
            CurrentLoadingStep = CurrentLoadingStep + 1;
            LoadingStepName = workload;
            BlobsProcessed = 0;
            BlobsTotal = 0;
        }

        public void UpdateTotalBlobsCount(int blobsTotal)
        {
            BlobsTotal = blobsTotal;
        }
        
    }
}
