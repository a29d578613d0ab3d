// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    public class OutSignal : Signal, IOutSignal
    {
        public OutSignal(ApplicationProcess parent) : base(parent)
        {
            parent.OutSignals.Add(this);
        }
    }
}
