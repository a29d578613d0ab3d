// Stand-in for the host platform's data model library, which is not to be had here.
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Veos.Libraries.DataModel
{
    public class ExecutableApplication : IExecutableApplication
    {
        public ExecutableApplication(IEnumerable<IApplicationProcess> applicationProcesses, IEnumerable<ICommunicationPackage> communicationPackages)
        {
            ApplicationProcesses = applicationProcesses.ToList();
            CommunicationPackages = communicationPackages.ToList();
        }

        public IEnumerable<IApplicationProcess> ApplicationProcesses { get; }

        public IEnumerable<ICommunicationPackage> CommunicationPackages { get; }
    }
}
