/*
 * Abstract principal with read-only login name, email and ID, and a name that subclasses must make
 * writable.
 */
namespace MivaVex.SecurityManager.Base.Model
{
    public abstract class ClientPrincipal
    {
        public abstract string LoginName { get; }
        public abstract string Name { get; set; }
        public abstract string Email { get; }
        public abstract int ID { get; }
    }
}
