using System.IO;
using System.Reflection;
using MivaVex.SPCommon.License;

namespace MivaVex.SPDocKit.Business.Activation
{
    /// <summary>
    /// The licence is the file &lt;ApplicationName&gt;.lic in the application data folder; the product's
    /// version is this assembly's.
    /// </summary>
    public class SPDocKitLicenseProvider : ILicenseInfoProvider
    {
        public int MajorVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.Major; }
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
