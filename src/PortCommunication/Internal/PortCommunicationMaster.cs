/*
 * Owns the native runtime data built from one executable application and exposes the session id,
 * reset, VPU lookup and deadlock checks on it. Whether blocking communication exists is read once
 * at construction; without it, DetectAndLogDeadlocks returns false without taking a snapshot. Each
 * detection call takes a fresh snapshot for the given tick and logs the starvation graphs only
 * when the snapshot shows a deadlock.
 */
using System;
using System.Threading;
using torneTec.Veos.Components.PortCommunication.Internal.Deadlocks;
using torneTec.Veos.Libraries.DataModel;
using JetBrains.Annotations;

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    [UsedImplicitly]
    internal sealed class PortCommunicationMaster : IPortCommunicationMaster
    {
        [NotNull] private readonly IExecutableApplication executable;
        private readonly bool hasBlockingCommunication;
        [NotNull] private RuntimeData sharedRuntimeData;

        public PortCommunicationMaster([NotNull] IExecutableApplication executable)
        {
            this.executable = executable ?? throw new ArgumentNullException(nameof(executable));
            sharedRuntimeData = RuntimeDataFactory.CreateRuntimeData(executable);
            hasBlockingCommunication = NativeMethods.HasBlockingCommunication(sharedRuntimeData);
        }

        public Guid SessionId => sharedRuntimeData.SessionId;

        public void Reset()
        {
            NativeMethods.Reset(sharedRuntimeData);
        }

        public bool ContainsVpu(Guid vpuId)
        {
            return NativeMethods.ContainsVpu(sharedRuntimeData, vpuId);
        }

        public bool DetectAndLogDeadlocks(ulong simulationTickCounter)
        {
            if (!hasBlockingCommunication)
            {
                return false;
            }

            // A new detection is built per call, because its snapshot belongs to one tick.
            var deadlockDetection = new DeadlockDetection(sharedRuntimeData, simulationTickCounter);
            if (deadlockDetection.IsDeadlocked)
            {
                // Starvations is non-null here because IsDeadlocked is true.
                StarvationLogger.Log(deadlockDetection.Starvations, executable);
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            // Interlocked.Exchange nulls the field atomically, so only the first Dispose call
            // releases the native handle, even when calls run concurrently.
            Interlocked
                .Exchange(ref sharedRuntimeData, null)?
                .Dispose();
        }
    }
}
