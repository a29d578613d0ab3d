/*
 * P/Invoke declarations for the native DsVeosPortCommunicationCore library. A RuntimeDataBuilder
 * is created, and AddVpu returns the VpuHandle that the port and com-buffer calls then take.
 * Finish yields a RuntimeData, which can be reset and queried for its node count, node states,
 * connected out ports, contained VPUs and blocking communication. The two Delete functions release
 * handles given as raw pointers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    /// <summary>
    /// Lets the runtime skip its security stack walk on every call into the native library.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        private const string DllName = "DsVeosPortCommunicationCore";

        [DllImport(DllName)]
        public static extern void RuntimeData_Delete(IntPtr hdl);
        [DllImport(DllName)]
        public static extern BoostUuid RuntimeData_GetSessionId(RuntimeData runtimeData);
        /// <summary>
        /// EntryPoint keeps the native export name while the method is exposed as an extension on
        /// RuntimeData.
        /// </summary>
        [DllImport(DllName, EntryPoint = "RuntimeData_Reset")]
        public static extern void Reset(this RuntimeData runtimeData);
        [DllImport(DllName, EntryPoint = "RuntimeData_GetNodesCount")]
        public static extern int GetNodesCount(this RuntimeData runtimeData);
        [DllImport(DllName, EntryPoint = "RuntimeData_GetNodeState")]
        public static extern void GetNodeState(this RuntimeData runtimeData, int nodeIndex, out NodeState state);
        /// <summary>
        /// I1 marshals the return value as a single byte, not as the default four-byte Win32 BOOL;
        /// the Ids are passed by reference, and the out parameters are filled only by the native
        /// side.
        /// </summary>
        [DllImport(DllName, EntryPoint = "RuntimeData_GetConnectedOutPort")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetConnectedOutPort(this RuntimeData rundata, in BoostUuid inVpuId, uint inAccessIndex, out BoostUuid outVpuId, out uint outAccessIndex);
        [DllImport(DllName, EntryPoint = "RuntimeData_ContainsVpu")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ContainsVpu(this RuntimeData runtimeData, in BoostUuid vpuId);
        [DllImport(DllName, EntryPoint = "RuntimeData_HasBlockingCommunication")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool HasBlockingCommunication(this RuntimeData runtimeData);
        [DllImport(DllName)]
        public static extern RuntimeDataBuilder RuntimeDataBuilder_Create();
        [DllImport(DllName)]
        public static extern void RuntimeDataBuilder_Delete(IntPtr hdl);
        [DllImport(DllName, EntryPoint = "RuntimeDataBuilder_AddVpu")]
        public static extern VpuHandle AddVpu(this RuntimeDataBuilder bld, BoostUuid vpuId, VpuFlags flags, int outPortsCount, int inPortsCount);
        [DllImport(DllName, EntryPoint = "RuntimeDataBuilder_AddOutPort")]
        public static extern void AddOutPort(this RuntimeDataBuilder bld, VpuHandle vpu, uint accessIndex, PortFlags flags, DataType elementDataType, uint elementCount);
        /// <summary>
        /// The [In] attribute copies initial values only to native code; nothing is copied back.
        /// </summary>
        [DllImport(DllName, EntryPoint = "RuntimeDataBuilder_AddInPort")]
        public static extern void AddInPort(this RuntimeDataBuilder bld, VpuHandle vpu, uint accessIndex, PortFlags flags, DataType elementDataType, uint elementCount, [In]double[] initialValues);
        /// <summary>
        /// The count gives the native side the number of entries to read from connections, and
        /// isBlocking is sent as a single byte.
        /// </summary>
        [DllImport(DllName, EntryPoint = "RuntimeDataBuilder_AddComBuffer")]
        public static extern void AddComBuffer(this RuntimeDataBuilder bld, VpuHandle outVpu, VpuHandle inVpu, [MarshalAs(UnmanagedType.I1)]bool isBlocking, [In]PortConnection[] connections, int count);
        [DllImport(DllName, EntryPoint = "RuntimeDataBuilder_Finish")]
        public static extern RuntimeData Finish(this RuntimeDataBuilder bld);
    }
    /// <summary>
    /// Bit values that can be combined and are sent to AddVpu as an int.
    /// </summary>
    [Flags]
    internal enum VpuFlags : int
    {
        None = 0x0,
        Strict = 0x1,
        CompiledForDebug = 0x2
    }
    /// <summary>
    /// Wraps the int offset that AddVpu returns, and it is passed back unchanged to the port and
    /// com-buffer calls.
    /// </summary>
    internal struct VpuHandle
    {
        private readonly int offset;
    }
    /// <summary>
    /// Bit values stored in a signed byte; Vector can be combined with a direction bit.
    /// </summary>
    [Flags]
    internal enum PortFlags : sbyte
    {
        Out = 1<<0,
        In = 1<<1,
        Vector = 1<<2,
    }
}
