// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    public class InSignal : Signal, IInSignal
    {
        public InSignal(ApplicationProcess parent) : base(parent)
        {
            parent.InSignals.Add(this);
        }

        public double[] InitialValues { get; set; }
    }
}
