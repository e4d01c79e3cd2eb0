/*
 * Plain settable record of a site solution's id, name, status and whether it has assemblies.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class ClientSiteSolution
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public bool HasAssemblies { get; set; }
    }
}
