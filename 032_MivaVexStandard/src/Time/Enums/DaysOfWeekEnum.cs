using System;
using System.Xml.Serialization;

namespace MivaVex.Standard.Time.Enums
{
    /// <summary>
    /// Days of the week as flags; day d of System.DayOfWeek is the bit 1 &lt;&lt; d, so Sunday is 1.
    /// </summary>
    [Flags]
    public enum DaysOfWeekEnum
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        WeekendDays = Saturday | Sunday,
        All = WorkDays | WeekendDays,
        // Second names of the same values; XmlSerializer writes only the first ones.
        [XmlIgnore]
        WorkingDays = WorkDays,
        [XmlIgnore]
        EveryDay = All
    }
}
