/*
 * Typed integer id for resource templates; the private constructor leaves Of as the only way to
 * create one.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    public class ResourceTemplateId : TypedIdValueBase<int>
    {
        private ResourceTemplateId(int value) : base(value) { }

        public static ResourceTemplateId Of(int value)
        {
            return new ResourceTemplateId(value);
        }
    }
}
