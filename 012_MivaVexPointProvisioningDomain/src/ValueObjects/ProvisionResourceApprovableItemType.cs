/*
 * Value object naming the kind of approvable item a provision request represents. Value returns a
 * fresh instance on each access, and instances compare by their Type string, so every instance
 * from Value equals any other.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ValueObjects
{
    public class
        ProvisionResourceApprovableItemType: ValueObject
    {
        private const string ProvisionResourceRequest = "PROVISION_RESOURCE_REQUEST";

        private ProvisionResourceApprovableItemType(string value)
        {
            Type = value;
        }

        public string Type { get; }

        public static ProvisionResourceApprovableItemType Value
        {
            get => new ProvisionResourceApprovableItemType(ProvisionResourceRequest);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Type;
        }
    }
}
