using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components
{
    /// <summary>
    /// The port the component provides: one port communication master per executable application.
    /// </summary>
    public interface IPortCommunication
    {
        IPortCommunicationMaster CreatePortCommunicationMaster(IExecutableApplication executable);
    }
}
