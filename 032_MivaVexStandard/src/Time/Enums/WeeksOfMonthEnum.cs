namespace MivaVex.Standard.Time.Enums
{
    /// <summary>
    /// Which occurrence of a weekday in a month; anything but First to Fourth means the last one.
    /// </summary>
    public enum WeeksOfMonthEnum
    {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5
    }
}
