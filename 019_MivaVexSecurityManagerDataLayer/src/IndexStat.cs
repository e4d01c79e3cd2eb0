/*
 * Records an index snapshot at CreateDate with an optional size and an optional event count.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class IndexStat
    {
        public int Id { get; set; }
        public double? Size { get; set; }
        public long? NumberOfEvents { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
