// Stand-in for the host platform's data model library, which is not to be had here.
using System;
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface ICommunicationPackage
    {
        Guid Id { get; }

        CommunicationProtocol Protocol { get; }

        IEnumerable<ISignalConnection> SignalConnections { get; }
    }
}
