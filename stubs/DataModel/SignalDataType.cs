// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    public enum SignalDataType
    {
        Double,
        Single,
        UnsignedInt32,
        UnsignedInt16,
        UnsignedInt8,
        SignedInt32,
        SignedInt16,
        SignedInt8,
        Boolean
    }
}
