using System;

namespace torneTec.Veos.Components
{
    /// <summary>
    /// Owns the runtime data of one executable application until it is disposed.
    /// </summary>
    public interface IPortCommunicationMaster : IDisposable
    {
        Guid SessionId { get; }

        void Reset();

        bool ContainsVpu(Guid vpuId);

        /// <summary>
        /// Returns true when every in-progress VPU is blocked at this tick, after logging the
        /// deadlocks and starvations.
        /// </summary>
        bool DetectAndLogDeadlocks(ulong simulationTickCounter);
    }
}
