// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    public abstract class Signal : ISignal
    {
        protected Signal(ISignalContainer parent)
        {
            Parent = parent;
        }

        public ISignalContainer Parent { get; }

        public uint AccessIndex { get; set; }

        public uint NumberOfElements { get; set; } = 1;

        public bool IsVectorial { get; set; }

        public SignalDataType DataType { get; set; }

        public string Origin { get; set; }

        public string FunctionModuleId { get; set; }
    }
}
