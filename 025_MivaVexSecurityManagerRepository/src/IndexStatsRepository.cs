/*
 * Writes index statistic rows and reads them back ordered by CreateDate, projecting each row into
 * IndexStatsDto with the injected mapper. Each method uses its own SSMEntities context and runs
 * synchronously. Insert is static and takes the entity itself, so it needs no mapper or instance.
 */
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.DataLayer;
using System.Data.Entity;
using AutoMapper;
using IndexStatsDto = MivaVex.SecurityManager.Base.DTO.Settings.IndexStatsDto;
using System;
using System.Collections.Generic;
using AutoMapper.QueryableExtensions;
using System.Linq;

namespace MivaVex.SecurityManager.Repository
{
    public class IndexStatsRepository : IIndexStatsRepository
    { 
        private readonly IMapper _mapper;

        public IndexStatsRepository(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Saves immediately in a short-lived context, so each call is one round trip and the
        /// entity is not tracked afterwards.
        /// </summary>
        public static void Insert(IndexStat statToInsert)
        {
            using (var ssmEntities = new SSMEntities())
            {
                ssmEntities.IndexStats.Add(statToInsert);
                ssmEntities.SaveChanges();
            }
        }

        public  IndexStatsDto GetLastItem()
        {
            using (var ssmEntities = new SSMEntities())
            {
                // Returns the row with the newest CreateDate, or null when the table is empty.
                // Among rows with equal dates, which one is returned is not fixed by this query.
                return ssmEntities.IndexStats
                    .OrderByDescending(entry => entry.CreateDate)
                    .ProjectTo<IndexStatsDto>(_mapper.ConfigurationProvider)
                    .FirstOrDefault();
            }
        }

        public List<IndexStatsDto> GetAllStatsFrom(DateTime dateFrom)
        {
            using (var ssmEntities = new SSMEntities())
            {
                // The date bound is inclusive and results are oldest first. With rows dated the
                // 1st, 3rd and 5th and dateFrom on the 3rd, the list holds the 3rd and the 5th. No
                // match gives an empty list.
                var stats = ssmEntities.IndexStats
                    .OrderBy(entry => entry.CreateDate)
                    .Where(entry => entry.CreateDate >= dateFrom)
                    .ProjectTo<IndexStatsDto>(_mapper.ConfigurationProvider)
                    .ToList();

                return stats;
            }
        }

        public IndexStatsDto GetFirstItemFrom(DateTime dateFrom)
        {
            using (var ssmEntities = new SSMEntities())
            {
                // Same filter and order as GetAllStatsFrom but keeps only the first row. In the
                // example above that is the 3rd, and it is null when nothing is on or after
                // dateFrom.
                return ssmEntities.IndexStats
                    .OrderBy(entry => entry.CreateDate)
                    .Where(entry => entry.CreateDate >= dateFrom)
                    .ProjectTo<IndexStatsDto>(_mapper.ConfigurationProvider)
                    .FirstOrDefault();
            }
        }

    }
}
