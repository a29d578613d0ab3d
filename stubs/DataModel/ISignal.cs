// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    public interface ISignal
    {
        ISignalContainer Parent { get; }

        uint AccessIndex { get; }

        uint NumberOfElements { get; }

        bool IsVectorial { get; }

        SignalDataType DataType { get; }

        string Origin { get; }

        string FunctionModuleId { get; }
    }
}
