using System;

namespace MivaVex.Standard.Time.Enums
{
    /// <summary>
    /// Days of a month as flags: day d is the bit 1 &lt;&lt; (d - 1). Last marks the month's last day
    /// and lies above every day bit.
    /// </summary>
    [Flags]
    public enum DayOfMonthEnum : long
    {
        None = 0,
        Day1 = 1L << 0,
        Day2 = 1L << 1,
        Day3 = 1L << 2,
        Day4 = 1L << 3,
        Day5 = 1L << 4,
        Day6 = 1L << 5,
        Day7 = 1L << 6,
        Day8 = 1L << 7,
        Day9 = 1L << 8,
        Day10 = 1L << 9,
        Day11 = 1L << 10,
        Day12 = 1L << 11,
        Day13 = 1L << 12,
        Day14 = 1L << 13,
        Day15 = 1L << 14,
        Day16 = 1L << 15,
        Day17 = 1L << 16,
        Day18 = 1L << 17,
        Day19 = 1L << 18,
        Day20 = 1L << 19,
        Day21 = 1L << 20,
        Day22 = 1L << 21,
        Day23 = 1L << 22,
        Day24 = 1L << 23,
        Day25 = 1L << 24,
        Day26 = 1L << 25,
        Day27 = 1L << 26,
        Day28 = 1L << 27,
        Day29 = 1L << 28,
        Day30 = 1L << 29,
        Day31 = 1L << 30,
        Last = 1L << 31
    }
}
