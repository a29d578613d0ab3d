// Stand-in for the host platform's data model library, which is not to be had here.
using System;
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// A connection adds itself to its package when it is created.
    /// </summary>
    public class CommunicationPackage : ICommunicationPackage
    {
        internal readonly List<ISignalConnection> Connections = new List<ISignalConnection>();

        public CommunicationPackage(Guid id, CommunicationProtocol protocol)
        {
            Id = id;
            Protocol = protocol;
        }

        public Guid Id { get; }

        public CommunicationProtocol Protocol { get; }

        public IEnumerable<ISignalConnection> SignalConnections => Connections;
    }
}
