/*
 * An ordered chain of starvation edges, built by WaitForGraph and logged by StarvationLogger.
 */
using System;
using System.Collections.Generic;

namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    internal class StarvationPath : List<Starvation>
    {
        internal StarvationPath(IEnumerable<Starvation> pathList)
            : base(pathList)
        {
        }

        public bool IsDeadlockCycle
        {
            get
            {
                // Needs two or more edges, so a single edge from a process to itself is never
                // reported as a cycle.
                return this.Count < 2 ? false : this[0].InPort.VpuId.Equals(this[this.Count - 1].OutPort.VpuId);
            }
        }

    }
}
