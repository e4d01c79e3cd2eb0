/*
 * Hosts one ISPDocKitService instance over basic HTTP; Start replaces any running host and Stop
 * closes it, so Default holds at most one open host.
 */
using System;
using System.Configuration;
using System.ServiceModel;

namespace MivaVex.SPDocKit.Business.ServiceServer
{
    /// <summary>
    /// The service's WCF server: ISPDocKitService over HTTP on this machine, at the address of
    /// appSettings "ServiceServerAddress" (by default http://localhost:8735/SPDocKitService/).
    /// </summary>
    public class ServiceServer
    {
        private const string DefaultAddress = "http://localhost:8735/SPDocKitService/";

        private static readonly ServiceServer _default = new ServiceServer();

        private ServiceHost _host;

        public static ServiceServer Default
        {
            get { return _default; }
        }

        public void Start(ISPDocKitService service)
        {
            // Stopping first lets Start be called again as a restart, without two hosts contending
            // for the same address.
            Stop();

            string address = ConfigurationManager.AppSettings["ServiceServerAddress"];
            var host = new ServiceHost(service, new Uri(string.IsNullOrEmpty(address) ? DefaultAddress : address));
            // WCF requires single instance mode when a ServiceHost is given a service object
            // rather than a type.
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            host.AddServiceEndpoint(typeof(ISPDocKitService), new BasicHttpBinding(), "");
            host.Open();
            // _host is set only after Open succeeds, so a failed start leaves nothing for Stop to
            // close.
            _host = host;
        }

        public void Stop()
        {
            if (_host == null)
            {
                return;
            }

            try
            {
                _host.Close();
            }
            catch (Exception)
            {
                // Close throws on a faulted host; Abort then tears it down without waiting.
                _host.Abort();
            }
            _host = null;
        }
    }
}
