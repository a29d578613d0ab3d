/*
 * SafeHandle over a native builder that collects VPUs, ports and buffers; Create obtains it from
 * native code and ReleaseHandle deletes it, so a using block frees it.
 */
using Microsoft.Win32.SafeHandles;

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    internal sealed class RuntimeDataBuilder : SafeHandleZeroOrMinusOneIsInvalid
    {
        private RuntimeDataBuilder() : base(true)
        {
        }

        public static RuntimeDataBuilder Create()
        {
            return NativeMethods.RuntimeDataBuilder_Create();
        }

        protected override bool ReleaseHandle()
        {
            NativeMethods.RuntimeDataBuilder_Delete(handle);
            return true;
        }
    }
}
