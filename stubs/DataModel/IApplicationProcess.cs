// Stand-in for the host platform's data model library, which is not to be had here.
using System;
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    public interface IApplicationProcess
    {
        Guid Id { get; }

        string Name { get; }

        ApplicationProcessKind ApplicationProcessKind { get; }

        FileReferences FileReferences { get; }

        IEnumerable<IInSignal> GetInSignalsRecursively();

        IEnumerable<IOutSignal> GetOutSignalsRecursively();
    }
}
