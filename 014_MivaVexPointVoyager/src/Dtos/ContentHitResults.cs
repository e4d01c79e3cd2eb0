/*
 * Carries one content item's hit and unique visitor counts and the site it belongs to, as settable
 * properties with no logic.
 */
using Newtonsoft.Json;
using System;

namespace MivaVex.Point.Voyager.Dtos
{
    public class ContentHitResults
    {
        public string DisplayName { get; set; }
        public string Id { get; set; }
        public int HitCount { get; set; }
        public int UniqueVisitorsCount { get; set; }
        public string SiteName { get; set; }
        public string SiteId { get; set; }
        public string Type { get; set; }
    }
}
