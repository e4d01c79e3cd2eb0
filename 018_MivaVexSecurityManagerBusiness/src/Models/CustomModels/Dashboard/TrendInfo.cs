/*
 * One point of a daily trend: the day it covers, fixed at construction, and a mutable count that
 * starts at initialValue, 0 by default.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class TrendInfo
    {
        public DateTime Day { get; private set; }
        public int Value { get; set; }

        public TrendInfo(DateTime day, int initialValue = 0)
        {
            Day = day;
            Value = initialValue;
        }
    }
}
