/*
 * Maps a filter selection to a short stable key and back. EnsureReportFilterHash normalizes the
 * selection into compact JSON, hashes it, asks the repository to store the pair and returns the
 * URL-encoded hash. GetFilterSelectionByHash reads the JSON back by hash and deserializes it.
 * Equal selections listed in a different order give the same JSON and so the same hash.
 */
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace MivaVex.SecurityManager.Business.Filters
{
    public class FilterHashManager
    {
        private readonly IReportRepository _reportRepository;

        public FilterHashManager(IReportRepository reportRepository)
        {
            _reportRepository = reportRepository;
        }
        
        public Task<bool> FilterHashExists(string filterHash)
        {
            return _reportRepository.FilterHashExists(filterHash);
        }

        /// <summary>
        /// The repository receives the raw hash; only the returned copy is URL-encoded for use in
        /// links.
        /// </summary>
        public async Task<string> EnsureReportFilterHash(Dictionary<System.Guid, FilterSelection> filters)
        {
            string valuesString = getNormalizedJsonForHashing(filters);
            string filterHash = CryptographyUtils.CalculateSha256Hash(valuesString);
            await _reportRepository.EnsureFiltersHashValue(filterHash, valuesString);
            return HttpUtility.UrlEncode(filterHash);
        }

        public async Task<Dictionary<System.Guid, FilterSelection>> GetFilterSelectionByHash(string filterHashValue)
        {
            var filterValuesJson = await _reportRepository.GetFilterValuesByHash(filterHashValue);
            // A hash with no stored JSON surfaces as FilterHashNotFoundException rather than as a
            // null result.
            if (filterValuesJson == null)
            {
                throw new FilterHashNotFoundException();
            }

            return JsonConvert.DeserializeObject<Dictionary<System.Guid, FilterSelection>>(filterValuesJson);
        }

        /// <summary>
        /// Ovaj filter sirijalizira u JSON, pladde poredi elemente svakog filtera i na ovaj nacin normalizira
        /// filtere ako su jedan te isti ali dobiveni na FE u drugom redoslijedu.
        /// </summary>
        private static string getNormalizedJsonForHashing(Dictionary<System.Guid, FilterSelection> filters)
        {
            var jsonObject = new JObject();

            foreach (var filter in filters.OrderBy(kv => kv.Key))
            {
                // Keys are ordered by Guid, and each SelectedIDs list is deduplicated and sorted,
                // so ["b","a","b"] becomes ["a","b"]. This rewrites SelectedIDs on the caller's
                // FilterSelection objects, and a null SelectedIDs makes the HashSet constructor
                // throw.
                var sorted = new HashSet<string>(filter.Value.SelectedIDs);
                filter.Value.SelectedIDs = sorted.OrderBy(x => x).ToList();
                jsonObject.Add(filter.Key.ToString(), JToken.FromObject(filter.Value));
            }

            return jsonObject.ToString(Formatting.None);
        }
    }
}
