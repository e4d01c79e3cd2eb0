using System.ServiceProcess;

namespace MivaVex.SPDocKit.Service
{
    static class Program
    {
        /// <summary>
        /// Prepares this app domain as the snapshot app domains are prepared, then hands the
        /// service to the service control manager.
        /// </summary>
        static void Main()
        {
            new SPDocKitServiceAppDomainInitialize().Initialize();
            ServiceBase.Run(new ServiceBase[] { new SPDocKitService() });
        }
    }
}
