/*
 * Checks that an initialized component hands out its IPortCommunication part, and that this part
 * throws ArgumentNullException for a null executable.
 */
using System;
using Xunit;

namespace torneTec.Veos.Components.Tests
{
    public class PortCommunicationComponentTests
    {
        [Fact]
        public void HandsOutItsPortCommunicationPartWhichRefusesANullExecutable()
        {
            var component = new PortCommunicationComponent();
            component.Initialize();

            var portCommunication = component.GetPort<IPortCommunication>();

            Assert.Throws<ArgumentNullException>(() => portCommunication.CreatePortCommunicationMaster(null));
        }
    }
}
