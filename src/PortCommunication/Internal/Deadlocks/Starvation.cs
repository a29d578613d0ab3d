/*
 * Immutable record of one blocked input port, the output port it is connected to and waits on, and
 * the reason DeadlockDetection gave for that output's node.
 */
using JetBrains.Annotations;

namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    internal class Starvation
    {
        [NotNull] public readonly StarvationPort InPort;
        [NotNull] public readonly StarvationPort OutPort;
        public readonly StarvationReason Reason;

        public Starvation(StarvationPort inPort, StarvationPort outPort, StarvationReason reason)
        {
            InPort = inPort;
            OutPort = outPort;
            Reason = reason;
        }
    }
}
