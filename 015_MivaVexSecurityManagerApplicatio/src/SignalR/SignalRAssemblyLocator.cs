using System.Collections.Generic;
using System.Reflection;
using Microsoft.AspNet.SignalR.Hubs;

namespace MivaVex.SecurityManager.Application.SignalR
{
    /// <summary>
    /// SignalR looks for hubs in this assembly only.
    /// </summary>
    public class SignalRAssemblyLocator : IAssemblyLocator
    {
        public IList<Assembly> GetAssemblies()
        {
            return new[] { typeof(SignalRAssemblyLocator).Assembly };
        }
    }
}
