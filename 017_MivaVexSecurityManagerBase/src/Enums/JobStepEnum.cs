namespace MivaVex.SecurityManager.Base.Enums
{
    /// <summary>
    /// Starts at 1, so a default zero value matches no step.
    /// </summary>
    public enum JobStepEnum
    {
        Idle = 1,
        CheckingRunConditions,
        Initializing,
        InProgress,
    }
}
