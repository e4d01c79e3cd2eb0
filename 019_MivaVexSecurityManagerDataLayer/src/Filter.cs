/*
 * Pairs a filter's JSON text with a hash string for that filter.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class Filter
    {
        public string FilterHash { get; set; }
        public string FilterJson { get; set; }
    }
}
