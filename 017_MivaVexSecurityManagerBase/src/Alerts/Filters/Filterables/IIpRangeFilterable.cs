/*
 * Lets alert filters match an item by its IP address text.
 */
namespace MivaVex.SecurityManager.Base.Alerts.Filters.Filterables
{
    public interface IIpRangeFilterable
    {
        string IpAddress { get; }
    }
}
