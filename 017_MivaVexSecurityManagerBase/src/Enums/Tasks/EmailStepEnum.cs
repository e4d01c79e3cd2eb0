namespace MivaVex.SecurityManager.Base.Enums.Tasks
{
    /// <summary>
    /// Implicit 0 to 4; Pending is 0 and so is the default.
    /// </summary>
    public enum EmailStepEnum
    {
        Pending,
        PreliminaryEmail,
        ReviewStartEmail,
        ReminderEmail,
        ReviewCompletedEmail
    }
}
