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

        // Names other parts use for the members above: each stands for the same value.
        Invactive = Idle
    }
}
