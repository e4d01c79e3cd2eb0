/*
 * Wraps a Graph Domain as IDomain, copying its id; a null IsDefault leaves the flag at false.
 */
using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Graph
{
    internal class O365Domain : IDomain
    {
        public string Id { get; }
        
        public bool IsDefault { get; }

        public O365Domain(Domain domain)
        {
            Id = domain.Id;
            if (domain.IsDefault != null)
            {
                IsDefault = domain.IsDefault.Value;
            }
        }
    }
}
