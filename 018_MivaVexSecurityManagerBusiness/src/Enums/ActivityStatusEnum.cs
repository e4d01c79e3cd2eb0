namespace MivaVex.SecurityManager.Business.Enums
{
    /// <summary>
    /// How recently an object had activity.
    /// </summary>
    public enum ActivityStatusEnum
    {
        Never,
        InactiveMoreThanAYear,
        InactiveMoreThanThreeMonths,
        ActiveWithinLastThreeMonth
    }
}
