// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    public class SignalConnection : ISignalConnection
    {
        public SignalConnection(CommunicationPackage parent, IOutSignal outSignal, IInSignal inSignal)
        {
            Parent = parent;
            OutSignalReference = new ElementReference<IOutSignal>(outSignal);
            InSignalReference = new ElementReference<IInSignal>(inSignal);
            parent.Connections.Add(this);
        }

        public ICommunicationPackage Parent { get; }

        public ElementReference<IOutSignal> OutSignalReference { get; }

        public ElementReference<IInSignal> InSignalReference { get; }
    }
}
