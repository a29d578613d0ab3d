/*
 * Decides, from one snapshot of native node states, whether a simulation with blocking
 * communication is deadlocked, and explains why on demand. The constructor reads every node state
 * once and sets IsDeadlocked. Starvations then lazily turns each blocked node into a Starvation
 * that pairs its blocked input port with the connected output port and a reason, and groups those
 * into connected wait-for graphs. Every later query uses the snapshot, not live native state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    internal class DeadlockDetection
    {
        private readonly RuntimeData runtimeData;
        private readonly List<NodeState> nodeStatesSnapshot;
        private readonly ulong snapshotSimulationTicksCounter;
        private readonly Lazy<List<WaitForGraph>> deadlocks;

        public DeadlockDetection(RuntimeData runtimeData, ulong simulationTicks)
        {
            this.runtimeData = runtimeData ?? throw new ArgumentNullException(nameof(runtimeData));
            // ToList forces the iterator now, so every native GetNodeState call happens inside the
            // constructor.
            nodeStatesSnapshot = GetNodeStatesSnapshot(runtimeData).ToList();
            snapshotSimulationTicksCounter = simulationTicks;
            // Lazy defers FindAllStarvations until Starvations is first read, which is after
            // IsDeadlocked has been assigned below.
            deadlocks = new Lazy<List<WaitForGraph>>(FindAllStarvations);

            IsDeadlocked = NativeMethods.HasBlockingCommunication(this.runtimeData) && AllInProgressNodesAreBlocked();
        }

        public bool IsDeadlocked { get; }

        [ItemNotNull]
        public IReadOnlyList<WaitForGraph> Starvations => deadlocks.Value;

        [NotNull]
        private static IEnumerable<NodeState> GetNodeStatesSnapshot([NotNull] RuntimeData runtimeData)
        {
            var nodeCount = NativeMethods.GetNodesCount(runtimeData);
            for (var nodeIndex = 0; nodeIndex < nodeCount; nodeIndex++)
            {
                NativeMethods.GetNodeState(runtimeData, nodeIndex, out var ns);
                yield return ns;
            }
        }

        [NotNull]
        [ItemNotNull]
        private static List<WaitForGraph> SplitConnectedGraphs(IEnumerable<Starvation> starvationsSet)
        {
            var starvations = new List<Starvation>(starvationsSet);
            var graphs = new List<WaitForGraph>(2);

            while (starvations.Count > 0)
            {
                var graph = new WaitForGraph(starvations.DequeueLast());
                graphs.Add(graph);

                // The search repeats after each addition, because a newly added starvation can
                // connect ones that were rejected earlier.
                while (starvations.Count > 0)
                {
                    var index = starvations.FindLastIndex(s => graph.IsConnectedTo(s));
                    if (index < 0)
                    {
                        break;
                    }

                    graph.Add(starvations.DequeueAt(index));
                }
            }

            return graphs;
        }

        private bool AllInProgressNodesAreBlocked()
        {
            // At tick zero a deadlock is never reported.
            if (nodeStatesSnapshot == null || nodeStatesSnapshot.Count == 0 || snapshotSimulationTicksCounter == 0)
            {
                return false;
            }

            var activeNodesCount = 0;
            var blockedNodesCount = 0;

            foreach (var ns in nodeStatesSnapshot)
            {
                if (ns.InProgressFlag == 0)
                {
                    continue;
                }

                ++activeNodesCount;

                if (ns.IsBlocked)
                {
                    ++blockedNodesCount;
                }
            }

            // Example: three in-progress nodes, all blocked, give true; two of three blocked, or
            // no in-progress nodes at all, give false.
            return activeNodesCount > 0 && activeNodesCount == blockedNodesCount;
        }

        private StarvationPort GetStarvationOutPort(in NodeState inputNodeState)
        {
            if (NativeMethods.GetConnectedOutPort(runtimeData, inputNodeState.VpuId, inputNodeState.BlockedInputPortAccessIndex, out var nodeId, out var portAccessIndex))
            {
                // checked throws OverflowException if the native access index exceeds 65535.
                return new StarvationPort(nodeId, checked((ushort)portAccessIndex));
            }

            // Raised when the native side reports no output port connected to the blocked input;
            // it surfaces through Starvations.
            throw new InvalidOperationException();
        }

        [CanBeNull]
        private List<WaitForGraph> FindAllStarvations()
        {
            if (!IsDeadlocked)
            {
                return null;
            }

            var starvations = nodeStatesSnapshot.Where(ns => ns.IsBlocked)
                                                .Select(bs => CreateStarvation(in bs))
                                                .ToList();

            return SplitConnectedGraphs(starvations);
        }

        [NotNull]
        private Starvation CreateStarvation(in NodeState blockedInputNodeState)
        {
            var inPort = new StarvationPort(blockedInputNodeState.VpuId, checked((ushort)blockedInputNodeState.BlockedInputPortAccessIndex));
            var outPort = GetStarvationOutPort(in blockedInputNodeState);
            var reason = GetStarvationReason(outPort.VpuId);

            return new Starvation(inPort, outPort, reason);
        }

        private StarvationReason GetStarvationReason(Guid outPortNodeId)
        {
            var outPortNode = nodeStatesSnapshot.Find(ns => ns.VpuId == outPortNodeId);

            // The checks run in this priority order. Example: at snapshot tick 10, a disconnected
            // node gives OutputDisconnected; otherwise an UpdateTimestamp of 9 gives
            // OutputNotTriggered, even if the node is still in progress.
            if (outPortNode.DisconnectedFlag != 0)
            {
                return StarvationReason.OutputDisconnected;
            }

            if (outPortNode.UpdateTimestamp < snapshotSimulationTicksCounter)
            {
                return StarvationReason.OutputNotTriggered;
            }

            if (outPortNode.InProgressFlag != 0)
            {
                return StarvationReason.OutputBlocked;
            }

            return StarvationReason.OutputNoValueProvided;
        }
    }
}
