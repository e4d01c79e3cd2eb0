using System;
using System.IO;
using System.Reflection;

namespace MivaVex.SPDocKit.Business
{
    /// <summary>
    /// Finds the application's assemblies in its own folder when the app domain's probing does
    /// not, as in app domains whose base is another folder.
    /// </summary>
    public static class AssemblyResolver
    {
        private static bool _registered;

        public static void RegisterAssemblyResolver()
        {
            if (_registered)
            {
                return;
            }
            _registered = true;
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
        }

        private static Assembly resolve(object sender, ResolveEventArgs args)
        {
            string folder = Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location);
            string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }
    }
}
