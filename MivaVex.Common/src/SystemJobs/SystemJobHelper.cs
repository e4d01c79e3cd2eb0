namespace MivaVex.Common.SystemJobs
{
    public static class SystemJobHelper
    {
        /// <summary>
        /// The ID of a system job's row: each job type has one row, whose ID is the type's value.
        /// </summary>
        public static int CalculateSystemJobID(SystemJobTypeEnum jobType)
        {
            return (int)jobType;
        }
    }
}
