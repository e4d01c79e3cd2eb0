using System;
using System.Net;
using MivaVex.SPDocKit.Business.Settings;

namespace MivaVex.SPDocKit.Business
{
    public class SPDocKitProxyManager
    {
        private static readonly SPDocKitProxyManager _instance = new SPDocKitProxyManager();

        public static SPDocKitProxyManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Sends this app domain's web requests through the proxy the settings name (setting
        /// ProxyAddress); without one, the system's proxy stays.
        /// </summary>
        public void RegisterActiveProxy()
        {
            string address = AppSettingsManager.ProxyAddress;
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            WebRequest.DefaultWebProxy = new WebProxy(new Uri(address), true) { UseDefaultCredentials = true };
        }
    }
}
