/*
 * Typed integer id for an admin, built only through Of because the constructor is private.
 */
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Provisioning.Domain.ResourceTemplates
{
    public class AdminId: TypedIdValueBase<int>
    {
        private AdminId(int value) : base(value) { }

        public static AdminId Of(int value) {
            return new AdminId(value);
        }
    }
}
