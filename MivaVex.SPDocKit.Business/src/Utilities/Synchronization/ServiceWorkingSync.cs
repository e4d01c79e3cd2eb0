namespace MivaVex.SPDocKit.Business.Utilities.Synchronization
{
    /// <summary>
    /// Held while the service works on a snapshot or a job. Making one waits until no other holder
    /// is left; disposing it releases it.
    /// </summary>
    public class ServiceWorkingSync : NamedMutexScope
    {
        public ServiceWorkingSync() : base(AppProperties.ApplicationNameAbbreviated + "ServiceWorking")
        {
        }
    }
}
