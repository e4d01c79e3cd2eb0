using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MivaVex.SPDocKit.Business.AppDomainWrappers
{
    /// <summary>
    /// Runs, in a new app domain, the IAppDomainInitialize of the program that creates it.
    /// </summary>
    public static class AppDomainInitialize
    {
        /// <summary>
        /// The arguments for AppDomainSetup.AppDomainInitializerArguments: the type of the calling
        /// assembly's IAppDomainInitialize (none when it has none).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string[] GetArgumentsForAppDomainInit()
        {
            Type initializer = Assembly.GetCallingAssembly().GetTypes()
                .FirstOrDefault(x => typeof(IAppDomainInitialize).IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface);
            return initializer == null ? new string[0] : new[] { initializer.AssemblyQualifiedName };
        }

        /// <summary>
        /// The AppDomainSetup.AppDomainInitializer: runs each named initializer.
        /// </summary>
        public static void Initialize(string[] args)
        {
            foreach (string typeName in args)
            {
                var initializer = (IAppDomainInitialize)Activator.CreateInstance(Type.GetType(typeName, true), true);
                initializer.Initialize();
            }
        }
    }
}
