/*
 * Sequential layout mirrors the native node state that GetNodeState fills, so field order and the
 * one-byte flags must match it.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [StructLayout(LayoutKind.Sequential)]
    internal struct NodeState
    {
        public BoostUuid VpuId;
        public ulong UpdateTimestamp;
        public uint BlockedInputPortAccessIndex;
        [MarshalAs(UnmanagedType.U1)] public byte InProgressFlag;
        [MarshalAs(UnmanagedType.U1)] public byte DisconnectedFlag;

        /// <summary>
        /// A BlockedInputPortAccessIndex of uint.MaxValue means no blocked input, so an in-progress
        /// node with that value does not count as blocked.
        /// </summary>
        public bool IsBlocked => InProgressFlag != 0 && BlockedInputPortAccessIndex != uint.MaxValue;
    }
}
