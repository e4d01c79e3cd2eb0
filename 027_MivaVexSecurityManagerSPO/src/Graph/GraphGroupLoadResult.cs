/*
 * Bundles the groups loaded from Graph with their timing statistics and the set of group ids not
 * found.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Graph
{
    internal class GraphGroupLoadResult : IGraphGroupLoadResult
    {
        public IGraphGroupLoadStats GroupLoadStats { get; set; }

        public List<IMsGraphGroup> Groups { get; set; }

        public HashSet<string> NotFoundGroupIDs { get; set; }
    }
}
