// Stand-in for the host platform's message log library, which is not to be had here.
namespace torneTec.Veos.Libraries.VeosCore.MessageHandling
{
    public enum VeosMessageType
    {
        Plat
    }
}
