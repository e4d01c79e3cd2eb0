/*
 * The unit of a system job's period; SystemJobExecutor counts any value other than Day in hours.
 */
namespace MivaVex.SPCommon.Enums
{
    public enum MaintenancePeriodEnum
    {
        Hour = 0,
        Day = 1
    }
}
