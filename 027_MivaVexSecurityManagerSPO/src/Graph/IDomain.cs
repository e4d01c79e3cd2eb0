/*
 * A domain by identifier, flagged when it is the default.
 */
namespace MivaVex.SecurityManager.SPO.Graph
{
    public interface IDomain
    {
        string Id { get; }
        bool IsDefault { get; }
    }
}
