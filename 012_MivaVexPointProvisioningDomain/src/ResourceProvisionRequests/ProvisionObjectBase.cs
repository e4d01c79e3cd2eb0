/*
 * Abstract value object base for the thing a request provisions; it only fixes a name at
 * construction.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests
{
    public abstract class ProvisionObjectBase: ValueObject
    {
        public string Name { get; private set; }

        protected ProvisionObjectBase(string name) {
            this.Name = name;
        }

    }
}
