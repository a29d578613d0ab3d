// Stand-in for the host platform's message log library, which is not to be had here.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.VeosCore.MessageHandling
{
    public interface IVeosBaseMessage
    {
        Severity Severity { get; }

        string ModuleName { get; }

        int MainModuleNumber { get; }

        int SubModuleNumber { get; }

        int MessageCode { get; }

        IReadOnlyList<string> Parameters { get; }
    }
}
