namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Values are stored by number, so append new email types at the end.
    /// </summary>
    public enum PolicyEmailTypeEnum
    {
        TaskCreated = 0,
        Reminder = 1,
        PolicyCompleted = 2,

        // Names other parts use for the members above: each stands for the same value.
        Completed = PolicyCompleted,
        Create = TaskCreated,
        Created = TaskCreated,
        Remind = Reminder
    }
}
