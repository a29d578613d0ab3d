// Stand-in for the host platform's data model library, which is not to be had here.
namespace torneTec.Veos.Libraries.DataModel
{
    public enum ApplicationProcessKind
    {
        Standard,
        ActuatorReceiver,
        SwitchActuatorReceiver,
        SwitchSensorReceiver
    }
}
