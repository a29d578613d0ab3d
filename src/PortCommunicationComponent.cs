/*
 * Provides IPortCommunication through its single included part, PortCommunicationPart; its
 * constants identify the module in every message built from BaseMessage.
 */
using torneTec.Veos.Components.ComponentFoundation.Attributes;
using torneTec.Veos.Components.ComponentFoundation.Base;
using torneTec.Veos.Components.PortCommunication.Internal;

namespace torneTec.Veos.Components
{
    [MultiPortProvider(typeof(IPortCommunication))]
    public class PortCommunicationComponent : ComponentBase
    {
        internal const string ModuleName = "PortCommunication";
        internal const int MainModuleNumber = 99;
        internal const int SubModuleNumber = 300;

        protected override void CreateParts()
        {
            CreateIncludedComponentPart<PortCommunicationPart>();
        }

        /// <summary>
        /// Left empty: the component makes no connections to other components.
        /// </summary>
        protected override void ConnectRequiredInternal()
        {
        }
    }
}
