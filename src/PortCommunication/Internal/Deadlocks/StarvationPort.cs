using System;

namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    /// <summary>
    /// Internal class that holds information of a port that might lead to starvation. 
    /// </summary>
    internal class StarvationPort
    {
        /// <summary>
        /// Id of the process that owns the port.
        /// </summary>
        public readonly Guid VpuId;

        /// <summary>
        /// Access index of the port inside that process; for vector ports it may fall inside a
        /// port's element range.
        /// </summary>
        public readonly UInt16 PortAccessIndex;

        public StarvationPort(Guid vpuId, UInt16 portAccessIndex)
        {
            this.VpuId = vpuId;
            this.PortAccessIndex = portAccessIndex;
        }
    }
}
