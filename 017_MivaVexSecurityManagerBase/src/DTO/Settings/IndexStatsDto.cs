/*
 * Records one audit index entry: an id, an event count stored as a long, and the date it was
 * created.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class IndexStatsDto
    {
        public int Id { get; set; }
        public long NumberOfEvents { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
