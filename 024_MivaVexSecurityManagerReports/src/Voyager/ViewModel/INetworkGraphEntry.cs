/*
 * Read-only contract for one weighted edge between two string endpoints.
 */
namespace MivaVex.SecurityManager.Reports.Voyager.ViewModel
{
    public interface INetworkGraphEntry
    {
        string From { get; }
        string To { get; }
        int Weight { get; }
    }
}
