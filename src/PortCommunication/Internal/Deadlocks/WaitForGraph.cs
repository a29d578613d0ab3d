/*
 * Collects starvation edges that share processes and splits them into starvation paths for
 * logging. Add stores each edge and records both of its process Ids in Nodes, and IsConnectedTo
 * lets a caller decide whether a new edge belongs to this graph. StarvationPaths recomputes its
 * result only when edges have been added since the last read. The cycle reached from the first
 * edge comes first, and after that each pass adds the longest chain from a root edge that is not
 * yet used, until every edge sits in exactly one path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    internal class WaitForGraph
    {
        private readonly List<Starvation> allStarvations = new List<Starvation>();

        /// <summary>
        /// Holds the edge count at the last rebuild; -1 forces the first read to build, and because
        /// edges are only ever added, any change in count signals new edges.
        /// </summary>
        private int lastUpdateVersion = -1;
        private List<StarvationPath> starvationPaths = new List<StarvationPath>();

        /// <summary>
        /// Every graph starts with one edge, so index 0 always exists when ExtractCycle runs; a
        /// null edge throws through Add.
        /// </summary>
        public WaitForGraph(Starvation initialStarvation)
        {
            this.Add(initialStarvation);
        }

        public HashSet<Guid> Nodes { get; } = new HashSet<Guid>();

        public IEnumerable<StarvationPath> StarvationPaths
        {
            get
            {
                if (this.lastUpdateVersion != this.allStarvations.Count)
                {
                    this.UpdateInternalLists();
                    this.lastUpdateVersion = this.allStarvations.Count;
                }

                return this.starvationPaths;
            }
        }

        public void Add(Starvation connectedEdge)
        {
            if (connectedEdge == null)
            {
                throw new ArgumentNullException(nameof(connectedEdge));
            }

            this.allStarvations.Add(connectedEdge);
            this.Nodes.Add(connectedEdge.InPort.VpuId);
            this.Nodes.Add(connectedEdge.OutPort.VpuId);
        }

        public bool IsConnectedTo(Starvation starvation)
        {
            // An edge belongs to the graph if either of its processes is already a node.
            return this.Nodes.Contains(starvation.InPort.VpuId) || this.Nodes.Contains(starvation.OutPort.VpuId);
        }

        /// <summary>
        /// Follows edges from the root edge, where each step takes the process the last edge waits
        /// on as the next waiting process. It stops when no edge continues the chain, when the next
        /// edge already belongs to an earlier path, or when it is already in this path, so the
        /// result never repeats an index.
        /// </summary>
        private List<int> CreateStarvationPath(HashSet<int> usedStarvations, int rootIndex)
        {
            Starvation lastEdge = this.allStarvations[rootIndex];
            var starvationPath = new List<int>() { rootIndex };

            while (true)
            {
                // FindIndex returns only the lowest matching index, so when several edges start at
                // the same process only the first is followed, and the chain stops if that one is
                // used.
                int nextIndex = this.allStarvations.FindIndex(s => s.InPort.VpuId == lastEdge.OutPort.VpuId);
                if (nextIndex < 0 || usedStarvations.Contains(nextIndex) || starvationPath.Contains(nextIndex))
                {
                    break;
                }

                lastEdge = this.allStarvations[nextIndex];
                starvationPath.Add(nextIndex);
            }
            return starvationPath;
        }

        /// <summary>
        /// Follows the chain from edge 0 and returns the edges from the first repeated one onward,
        /// or null if the chain ends. With edges 0: A→B, 1: B→C and 2: C→B, the walk visits 0, 1
        /// and 2, then finds edge 1 again and returns [1, 2]. Only a cycle reachable from edge 0 is
        /// found.
        /// </summary>
        private List<int> ExtractCycle()
        {
            var traversedEdges = new List<int>() { 0 };
            Starvation lastEdge = this.allStarvations[0];

            while (true)
            {
                int nextIndex = this.allStarvations.FindIndex(s => s.InPort.VpuId == lastEdge.OutPort.VpuId);
                if (nextIndex < 0)
                {
                    break;
                }

                int cycleStartIndex = traversedEdges.IndexOf(nextIndex);
                if (cycleStartIndex >= 0)
                {
                    return traversedEdges.GetRange(cycleStartIndex, traversedEdges.Count - cycleStartIndex);
                }

                traversedEdges.Add(nextIndex);
                lastEdge = this.allStarvations[nextIndex];
            }

            return null;
        }

        private void UpdateInternalLists()
        {
            this.starvationPaths = new List<StarvationPath>();

            var usedEdges = new HashSet<int>();

            List<int> cycleList = this.ExtractCycle();
            if (cycleList != null)
            {
                this.starvationPaths.Add(new StarvationPath(cycleList.Select(i => this.allStarvations[i])));
                usedEdges.UnionWith(cycleList);
            }

            // Root edges are those whose waiting process is not waited on by any edge, meaning no
            // edge leads into them.
            List<int> rootEdges = this.FindRootEdgeIndexes();

            // Each pass adds the longest chain from a still-unused root, or, once no root is left,
            // the chain from the first unused edge.
            while (usedEdges.Count < this.allStarvations.Count)
            {
                List<int> longestPath = null;
                foreach (int rootIndex in rootEdges)
                {
                    if (!usedEdges.Contains(rootIndex))
                    {
                        List<int> starvationPath = this.CreateStarvationPath(usedEdges, rootIndex);
                        // A strict comparison keeps the earliest root when two chains are the same
                        // length.
                        if (longestPath == null || starvationPath.Count > longestPath.Count)
                        {
                            longestPath = starvationPath;
                        }
                    }
                }

                // Used when every root is already used or there are none, for example for a second
                // cycle that edge 0 does not reach; it starts from the lowest unused index, so
                // each pass adds at least one edge and the loop ends.
                longestPath = longestPath ?? this.CreateStarvationPath(usedEdges, Enumerable.Range(0, this.allStarvations.Count).First(i => !usedEdges.Contains(i)));
                this.starvationPaths.Add(new StarvationPath(longestPath.Select(i => this.allStarvations[i])));
                usedEdges.UnionWith(longestPath);
            }
        }

        private List<int> FindRootEdgeIndexes()
        {
            // Compares every edge against every edge, which is quadratic in the edge count.
            return Enumerable.Range(0, this.allStarvations.Count)
                .Where(i => this.allStarvations.TrueForAll(o => this.allStarvations[i].InPort.VpuId != o.OutPort.VpuId)).ToList();
        }
    }
}
