/*
 * Serves IPortCommunication by building a new PortCommunicationMaster, and with it new native
 * runtime data, for each executable passed in; the caller owns the returned master and its
 * Dispose.
 */
using System;
using torneTec.Veos.Components.ComponentFoundation.Attributes;
using torneTec.Veos.Libraries.DataModel;
using JetBrains.Annotations;

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    [IncludedComponentPart(typeof(IPortCommunication))]
    internal sealed class PortCommunicationPart : IPortCommunication
    {
        public IPortCommunicationMaster CreatePortCommunicationMaster([NotNull] IExecutableApplication executable)
        {
            if (executable == null)
            {
                throw new ArgumentNullException(nameof(executable));
            }

            return new PortCommunicationMaster(executable);
        }
    }
}
