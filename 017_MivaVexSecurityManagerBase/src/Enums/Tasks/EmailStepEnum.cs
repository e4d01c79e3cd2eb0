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
        ReviewCompletedEmail,

        // Names other parts use for the members above: each stands for the same value.
        NotSent = Pending,
        NotSet = Pending,
        NotifyAdmin = PreliminaryEmail,
        NewTask = ReviewStartEmail,
        SendTaskMail = ReviewStartEmail,
        NotifyForRemediationMailSent = ReviewStartEmail,
        Reminder = ReminderEmail,
        SiteOwnersReminder = ReminderEmail,
        LastReminder = ReminderEmail,
        CompletionEmail = ReviewCompletedEmail
    }
}
