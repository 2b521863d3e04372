using System.Linq;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    public class ConnectionManagerTests
    {
        [Fact]
        public void DatabaseDescribesTheControllersAndTheirLegitimateClients()
        {
            var descriptions = DatabaseFacade.GetControllerDescriptions();
            var il3 = descriptions.Single(d => d.ControllerType == ControllerType.IL3);
            Assert.Equal(0x40000000u, il3.CommunicationStateIdentification);
            Assert.Equal(0x4000u, il3.ConfigurationAddressLow);
            Assert.True(il3.ConfigurationTryReconnectSooner);
            Assert.Null(descriptions.Single(d => d.ControllerType == ControllerType.IL3_AMF).CommunicationStateIdentification);
            Assert.Single(descriptions, d => d.CommunicationStateIdentification == 0x00100400u);

            Assert.True(DatabaseFacade.IsRestricted(ControllerType.InteliNano));
            Assert.True(DatabaseFacade.IsLegitimateConnection("NanoEdit", ControllerType.InteliNano));
            Assert.False(DatabaseFacade.IsLegitimateConnection("Monitor", ControllerType.InteliNano));
            Assert.False(DatabaseFacade.IsRestricted(ControllerType.ID));
        }
    }
}
