/*
 * Synchronous reads of index statistics: the latest entry, all entries from a date, or the first
 * entry from that date.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System;
    using System.Collections.Generic;

    using MivaVex.SecurityManager.Base.DTO.Settings;

    public interface IIndexStatsRepository
    {
        IndexStatsDto GetLastItem();

        List<IndexStatsDto> GetAllStatsFrom(DateTime dateFrom);

        IndexStatsDto GetFirstItemFrom(DateTime dateFrom);
    }
}
