/*
 * SafeHandle over a native runtime data object, returned by native calls such as Finish and
 * released through RuntimeData_Delete when the handle is disposed or finalized.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    internal sealed class RuntimeData : SafeHandleZeroOrMinusOneIsInvalid
    {
        private RuntimeData() : base(true)
        {
        }

        public Guid SessionId => NativeMethods.RuntimeData_GetSessionId(this);

        protected override bool ReleaseHandle()
        {
            NativeMethods.RuntimeData_Delete(handle);
            return true;
        }
    }
}
