/*
 * Groups loaded from Graph, IDs that were not found, and per-phase load timings.
 */
using MivaVex.SecurityManager.SPO.Model;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public interface IGraphGroupLoadResult
    {
        IGraphGroupLoadStats GroupLoadStats { get; }
        List<IMsGraphGroup> Groups { get; }
        HashSet<string> NotFoundGroupIDs { get; }
    }
}
