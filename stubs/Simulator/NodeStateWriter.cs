// Stand-in for the simulator's part of the platform, which is not to be had here: in the platform the
// VPUs run in the simulator and write their node states into the runtime data.
using System;
using System.Runtime.InteropServices;

namespace torneTec.Veos.Simulator
{
    public static class NodeStateWriter
    {
        /// <summary>
        /// Marks a VPU that is not blocked on any input port.
        /// </summary>
        public const uint NotBlocked = uint.MaxValue;

        /// <summary>
        /// Writes the node state of one VPU into the runtime data of the session; false where the
        /// session or the VPU is not found.
        /// </summary>
        public static bool SetNodeState(Guid sessionId, Guid vpuId, ulong updateTimestamp, uint blockedInputPortAccessIndex, bool inProgress, bool disconnected)
        {
            return Simulator_SetNodeState(ToBigEndian(sessionId), ToBigEndian(vpuId), updateTimestamp, blockedInputPortAccessIndex, inProgress, disconnected);
        }

        /// <summary>
        /// Guid.ToByteArray stores its first three fields little-endian; the native core's ids are
        /// big-endian throughout.
        /// </summary>
        private static byte[] ToBigEndian(Guid id)
        {
            var bytes = id.ToByteArray();
            Array.Reverse(bytes, 0, 4);
            Array.Reverse(bytes, 4, 2);
            Array.Reverse(bytes, 6, 2);
            return bytes;
        }

        [DllImport("DsVeosPortCommunicationCore")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool Simulator_SetNodeState([In] byte[] sessionId, [In] byte[] vpuId, ulong updateTimestamp, uint blockedInputPortAccessIndex, [MarshalAs(UnmanagedType.I1)] bool inProgress, [MarshalAs(UnmanagedType.I1)] bool disconnected);
    }
}
