/*
 * Converts the configuration, alarm list and history of a connection opened on an in-memory ID
 * archive into data-contract objects and checks their fields. The checks run in Convert, and the
 * connection is closed in finally so a failing assertion doesn't leave it open in the manager.
 */
using System.Linq;
using System.Runtime.Serialization;
using FenteVo.Communication.ConnectionManager;
using FenteVo.Communication.DataContracts;
using Xunit;

namespace FenteVo.Tests
{
    public class DataContractsTests
    {
        [Fact]
        public void ConversionManagerConvertsValuesAlarmsAndHistoryOfAConnection()
        {
            var manager = new ConnectionManager();
            var context = new ConnectionManagerTests.TestContext(new ConnectionManagerTests.RecordingCallbacks());
            var clientId = manager.RegisterNewClient(context, "Monitor");
            // The archive bytes come unchanged from ConnectionManagerTests.IdArchive, read from a
            // MemoryStream under the name "archive".
            var connectionId = manager.OpenArchive(clientId, new System.IO.MemoryStream(ConnectionManagerTests.IdArchive()), "archive", context, null);
            try
            {
                Convert(manager.GetConnection(connectionId));
            }
            finally
            {
                manager.CloseConnection(connectionId, clientId);
            }
        }

        private static void Convert(ControllerConnection connection)
        {
            var conversion = new ConversionManager(connection.Configuration);

            var voltage = Assert.IsType<ControllerValue>(conversion.ConvertComObjectDescription(connection.Configuration.ValuesDescription.FindComObject(8202)));
            Assert.Equal(8202, voltage.Number);
            Assert.Equal(1, voltage.DecimalPlaces);
            Assert.Equal(2, voltage.DataLength);
            var setpoint = Assert.IsType<ControllerSetpoint>(conversion.ConvertComObjectDescription(connection.Configuration.ParametersDescription.Single()));
            Assert.Equal(100, setpoint.HighLimit.ConstantLimit);

            var alarms = conversion.ConvertAlarmList(connection.GetAlarmList(), null, null);
            Assert.Equal(0, alarms.GlobalRecordsCount);
            // A round trip through DataContractSerializer; the stream is rewound so ReadObject
            // starts at the first byte.
            var serializer = new DataContractSerializer(typeof(ControllerAlarmList));
            var stream = new System.IO.MemoryStream();
            serializer.WriteObject(stream, alarms);
            stream.Position = 0;
            Assert.Empty(((ControllerAlarmList)serializer.ReadObject(stream)).Records);

            // WaitForHistory gives the history once it has loaded. Its single column is the
            // voltage object, and the two records' reasons are named from the archive's
            // configuration.
            var history = conversion.ConvertHistory(ConnectionManagerTests.WaitForHistory(connection));
            Assert.Equal(8202, history.Columns.Single().ComObject.Number);
            Assert.Equal(new[] { "Voltage", "Current" }, history.Records.Select(record => record.Reason.SelectedName));
        }
    }
}
