using System;
using System.Configuration;
using System.IO;
using MivaVex.SecurityManager.Business.Security;

namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    /// <summary>
    /// Where feature usage goes in Countly and under which device; the license owner data is set
    /// by the licensing service when a license is activated.
    /// </summary>
    public static class CountlyConfiguration
    {
        private static readonly object _deviceIdLock = new object();
        private static string _deviceId;

        /// <summary>
        /// The Countly server, from the appSettings key "CountlyApiUrl".
        /// </summary>
        public static string ApiUrl => ConfigurationManager.AppSettings["CountlyApiUrl"];

        /// <summary>
        /// The Countly application key, from the appSettings key "CountlyEnterpriseAppKey".
        /// </summary>
        public static string EnterpriseAppKey => ConfigurationManager.AppSettings["CountlyEnterpriseAppKey"];

        /// <summary>
        /// The device id of this installation, kept protected at machine scope in deviceId.txt in
        /// the common application data folder's MivaVex/Point folder; made on first read when the
        /// file is missing.
        /// </summary>
        public static string DeviceId
        {
            get
            {
                lock (_deviceIdLock)
                {
                    if (_deviceId == null)
                    {
                        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MivaVex", "Point");
                        var file = Path.Combine(folder, "deviceId.txt");
                        var protectData = new ProtectData(DataProtectionScopeEnum.LocalMachine);
                        if (File.Exists(file))
                        {
                            _deviceId = protectData.Unprotect(File.ReadAllText(file));
                        }
                        else
                        {
                            _deviceId = Guid.NewGuid().ToString();
                            Directory.CreateDirectory(folder);
                            File.WriteAllText(file, protectData.Protect(_deviceId));
                        }
                    }
                    return _deviceId;
                }
            }
        }

        public static string BillingContactId { get; set; }

        public static string DeliveryContactId { get; set; }

        public static string OrderRef { get; set; }
    }
}
