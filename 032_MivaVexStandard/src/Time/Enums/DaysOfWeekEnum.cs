using System;
using System.ComponentModel;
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
        [Description("Sunday")]
        Sunday = 1,
        [Description("Monday")]
        Monday = 2,
        [Description("Tuesday")]
        Tuesday = 4,
        [Description("Wednesday")]
        Wednesday = 8,
        [Description("Thursday")]
        Thursday = 16,
        [Description("Friday")]
        Friday = 32,
        [Description("Saturday")]
        Saturday = 64,
        [Description("work day")]
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        [Description("weekend day")]
        WeekendDays = Saturday | Sunday,
        [Description("day")]
        All = WorkDays | WeekendDays,
        // Second names of the same values; XmlSerializer writes only the first ones.
        [XmlIgnore]
        WorkingDays = WorkDays,
        [XmlIgnore]
        EveryDay = All
    }
}
