// Stand-in for the host platform's message log library, which is not to be had here.
using System.Collections.Generic;

namespace torneTec.Veos.Libraries.VeosCore.MessageHandling
{
    public class VeosBaseMessage : IVeosBaseMessage
    {
        private readonly List<string> parameters = new List<string>();

        protected VeosBaseMessage(Severity severity)
        {
            Severity = severity;
        }

        public Severity Severity { get; }

        public string ModuleName { get; protected set; }

        public int MainModuleNumber { get; protected set; }

        public int SubModuleNumber { get; protected set; }

        public int MessageCode { get; protected set; }

        public DialogFormat DialogFormat { get; protected set; }

        public IReadOnlyList<string> Parameters => parameters;

        protected void AddParameter(string parameter)
        {
            parameters.Add(parameter);
        }
    }
}
