// Stand-in for the host platform's data model library, which is not to be had here.
using System;
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.DataModel
{
    /// <summary>
    /// Holds its signals directly, so it is their parent too. A signal adds itself when it is
    /// created.
    /// </summary>
    public class ApplicationProcess : IApplicationProcess, ISignalContainer
    {
        internal readonly List<IInSignal> InSignals = new List<IInSignal>();
        internal readonly List<IOutSignal> OutSignals = new List<IOutSignal>();

        public ApplicationProcess(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }

        public ApplicationProcessKind ApplicationProcessKind { get; set; }

        public FileReferences FileReferences { get; } = new FileReferences();

        public IApplicationProcess ParentProcess => this;

        public IEnumerable<IInSignal> GetInSignalsRecursively()
        {
            return InSignals;
        }

        public IEnumerable<IOutSignal> GetOutSignalsRecursively()
        {
            return OutSignals;
        }
    }
}
