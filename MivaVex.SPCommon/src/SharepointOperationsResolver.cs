using System;
using Microsoft.Win32;

namespace MivaVex.SPCommon
{
    public static class SharepointOperationsResolver
    {
        private static readonly string[] _versions = { "16.0", "15.0", "14.0" };

        /// <summary>
        /// The farm of the newest SharePoint version whose configuration database this server
        /// names in the registry; without one, operations on no farm (FarmExists is false).
        /// </summary>
        public static OperationsCommon GetOperations()
        {
            foreach (string version in _versions)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\" + version + @"\Secure\ConfigDB"))
                {
                    if (key == null)
                    {
                        continue;
                    }

                    Guid farmId;
                    Guid.TryParse(key.GetValue("Id") as string, out farmId);
                    return new OperationsCommon(key.GetValue("dsn") as string, farmId);
                }
            }

            return new OperationsCommon(null, Guid.Empty);
        }
    }
}
