using System.IO;
using System.Net;
using System.Reflection;
using MivaVex.SPCommon.License;
using MivaVex.Standard.Product;

namespace MivaVex.SPDocKit.Business.Activation
{
    /// <summary>
    /// The licence is the file &lt;ApplicationName&gt;.lic in the application data folder, issued for
    /// this computer's host name and checked against the product's public licence parameters for
    /// this version.
    /// </summary>
    public class SPDocKitLicenseProvider : ILicenseInfoProvider
    {
        public string LicenseParameters
        {
            get { return LicenseManager.GetPublicLicenseParameters(ProductFamilyEnum.SPDocKit, Assembly.GetExecutingAssembly().GetName().Version.Major); }
        }

        public string ComputerId
        {
            get { return Dns.GetHostEntry("").HostName; }
        }

        public string LicensePath
        {
            get { return Path.Combine(AppProperties.ApplicationDataFolder, AppProperties.ApplicationName + ".lic"); }
        }

        public string GetLicenseText()
        {
            return File.Exists(LicensePath) ? File.ReadAllText(LicensePath) : null;
        }
    }
}
