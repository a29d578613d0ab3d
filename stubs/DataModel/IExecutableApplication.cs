// Stand-in for the host platform's data model library, which is not to be had here.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IExecutableApplication
    {
        IEnumerable<IApplicationProcess> ApplicationProcesses { get; }

        IEnumerable<ICommunicationPackage> CommunicationPackages { get; }
    }
}
