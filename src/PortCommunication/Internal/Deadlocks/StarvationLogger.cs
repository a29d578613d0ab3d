/*
 * Writes the starvation paths of wait-for graphs to the simulation log. The static Log method
 * builds one instance that indexes the executable's application processes by Id, then walks every
 * graph's StarvationPaths. Each path first becomes a deadlock or starvation header message, chosen
 * by whether the path is a cycle, which carries a compact chain of process names. While that
 * header's context is open, each starvation in the path is logged with its reason and the origins
 * of its in and out ports. MessageContext submits its opening message as a Plat message and calls
 * RemoveContext when its using block ends, so the messages in between are bracketed by it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using torneTec.Veos.Components.PortCommunication.Messages;
using torneTec.Veos.Components.PortCommunication.Properties;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Libraries.VeosCore.MessageHandling;

namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    /// <summary>
    /// Utility class that writes the starvations and deadlocks of wait-for graphs to the simulation log. 
    /// </summary>
    internal sealed class StarvationLogger
    {
        /// <summary>
        /// Returned as the origin when no signal covers the access index or the matching signal's
        /// Origin is null.
        /// </summary>
        private const string UnknownElement = "?";
        /// <summary>
        /// Keyed by process Id; a later process with the same Id replaces an earlier one, and an Id
        /// missing from the executable makes every name or origin lookup throw.
        /// </summary>
        private readonly Dictionary<Guid, IApplicationProcess> processesLookup = new Dictionary<Guid, IApplicationProcess>();

        private StarvationLogger(IExecutableApplication executableApplication)
        {
            foreach (var p in executableApplication.ApplicationProcesses)
            {
                this.processesLookup[p.Id] = p;
            }
        }

        /// <summary>
        /// Writes the WaitForGraphs to the simulation log. 
        /// </summary>
        /// <param name="graphs">The graphs.</param>
        /// <param name="executable">The executable.</param>
        public static void Log(IEnumerable<WaitForGraph> graphs, IExecutableApplication executable)
        {
            // One instance serves all graphs, so the process lookup is built only once per call.
            var instance = new StarvationLogger(executable);
            foreach (var g in graphs)
            {
                instance.Log(g);
            }
        }

        /// <summary>
        /// Each reason text is formatted with the output process's name; unknown reasons fall back
        /// to the enum name.
        /// </summary>
        private static string GetReasonString(StarvationReason reason, string outVpuName)
        {
            switch (reason)
            {
                case StarvationReason.OutputBlocked:
                    return string.Format(Resources.StarvationReasonOutputBlocked, outVpuName);
                case StarvationReason.OutputNotTriggered:
                    return string.Format(Resources.StarvationReasonOutputNotTriggered, outVpuName);
                case StarvationReason.OutputNoValueProvided:
                    return string.Format(Resources.StarvationReasonOutputNoValueProvided, outVpuName);
                case StarvationReason.OutputDisconnected:
                    return string.Format(Resources.StarvationReasonVpuDisconnected, outVpuName);
                default:
                    return reason.ToString();
            }
        }

        private static ISignal FindPortByAccessIndex(IEnumerable<ISignal> ports, ushort accessIndex)
        {
            // A signal covers NumberOfElements consecutive access indices starting at its
            // AccessIndex; with AccessIndex 10 and 4 elements, indices 10 to 13 match and 14 does
            // not. The first covering signal wins, and the result is null if none covers the
            // index.
            return ports.FirstOrDefault(p => accessIndex >= p.AccessIndex && accessIndex < p.AccessIndex + p.NumberOfElements);
        }

        private void Log(WaitForGraph graph)
        {
            if (graph == null)
            {
                throw new ArgumentNullException(nameof(graph));
            }

            foreach (var path in graph.StarvationPaths)
            {
                string compactFormat = this.CompactStarvationPathFormat(path);
                IVeosBaseMessage message;
                // A path counts as a deadlock when its first waiting process is also the last
                // process it waits on.
                if (path.IsDeadlockCycle)
                {
                    message = new DeadlockOccurredMessage(compactFormat);
                }
                else
                {
                    message = new StarvationOccurredMessage(compactFormat);
                }

                // The header stays the active context while every starvation of the path is
                // logged, and it is removed when the block exits.
                using (MessageContext.Create(message))
                {
                    LogStarvations(path);
                }
            }
        }

        private string CompactStarvationPathFormat(StarvationPath starvationPath)
        {
            // Reserves about 32 characters per process name; this sets only the starting capacity,
            // not a limit.
            var builder = new StringBuilder((starvationPath.Count + 1) * 32);

            for (int i = 0; i < starvationPath.Count; i++)
            {
                Starvation starvation = starvationPath[i];
                // The first edge adds its waiting process, then every edge adds the process it
                // waits on; edges A→B and B→C give "A → B → C", and a cycle B→A added to A→B gives
                // "A → B → A".
                if (i == 0)
                {
                    builder.Append(this.GetVpuName(starvation.InPort.VpuId));
                }

                builder.Append(" → ");
                builder.Append(this.GetVpuName(starvation.OutPort.VpuId));
            }

            return builder.ToString();
        }

        private void LogStarvations(IEnumerable<Starvation> starvations)
        {
            foreach (Starvation s in starvations)
            {
                this.LogStarvation(s);
            }
        }

        private void LogStarvation(Starvation starvation)
        {
            string inVpuName = this.GetVpuName(starvation.InPort.VpuId);
            string outVpuName = this.GetVpuName(starvation.OutPort.VpuId);
            string reasonString = GetReasonString(starvation.Reason, outVpuName);

            // The starvation message opens its own context so that the two origin messages
            // submitted next are logged inside it.
            using (var context = MessageContext.Create(new StarvationMessage(inVpuName, outVpuName, reasonString)))
            {
                string inPortOrigin = this.GetInPortOrigin(starvation.InPort.VpuId, starvation.InPort.PortAccessIndex);
                context.Submit(new InportOrigin(inPortOrigin));

                string outPortOrigin = this.GetOutPortOrigin(starvation.OutPort.VpuId, starvation.OutPort.PortAccessIndex);
                context.Submit(new OutportOrigin(outPortOrigin));
            }
        }

        private string GetVpuName(Guid id)
        {
            IApplicationProcess process = this.GetApplicationProcess(id);
            return process.Name; 
        }

        private string GetInPortOrigin(Guid vpuId, ushort portAccessIndex)
        {
            IApplicationProcess process = this.GetApplicationProcess(vpuId);

            // The access index is matched against every in signal the process returns recursively,
            // not only its top-level ones.
            IEnumerable<IInSignal> inSignalsRecursively = process.GetInSignalsRecursively();

            ISignal inPort = FindPortByAccessIndex(inSignalsRecursively, portAccessIndex);

            return inPort?.Origin ?? UnknownElement;
        }

        private string GetOutPortOrigin(Guid vpuId, ushort portAccessIndex)
        {
            IApplicationProcess process = this.GetApplicationProcess(vpuId);

            IEnumerable<IOutSignal> outSignalsRecursively = process.GetOutSignalsRecursively();

            ISignal outPort = FindPortByAccessIndex(outSignalsRecursively, portAccessIndex);

            return outPort?.Origin ?? UnknownElement;
        }

        private IApplicationProcess GetApplicationProcess(Guid vpuId)
        {
            // The dictionary indexer throws KeyNotFoundException for an Id that is not in the
            // lookup.
            return this.processesLookup[vpuId];
        }

        /// <summary>
        /// Scopes a message so that later submissions are logged within it until Dispose removes
        /// the forwarder's context.
        /// </summary>
        private sealed class MessageContext : IDisposable
        {
            private VeosMessageForwarder messageForwarder;

            private MessageContext(VeosMessageForwarder messageForwarder)
            {
                this.messageForwarder = messageForwarder ?? throw new ArgumentNullException(nameof(messageForwarder));
            }

            public static MessageContext Create(IVeosBaseMessage message)
            {
                // Always uses the default forwarder; the constructor throws if it is null.
                var context = new MessageContext(VeosMessageForwarder.Default); 
                // Only the opening message is given the Plat type; Submit uses the forwarder's
                // overload that takes no type.
                context.messageForwarder.Submit(message, VeosMessageType.Plat);
                return context;
            }

            public void Submit(IVeosBaseMessage message)
            {
                this.messageForwarder.Submit(message);
            }

            public void Dispose()
            {
                this.messageForwarder.RemoveContext();
                this.messageForwarder = null;
            }
        }

    }
}
