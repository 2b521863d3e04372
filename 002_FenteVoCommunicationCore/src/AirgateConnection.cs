/*
 * Ethernet connection that writes a 32-byte-sized airgate identifier to the device during
 * initialization, before the base initialization runs. While that write is in progress a flag
 * switches message creation and reading to the airgate message format; outside it the inherited
 * formats apply. If writing the identifier throws, the connection is marked disconnected and the
 * error is rethrown, so the base initialization is skipped.
 */
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.Core
{
    using Cooperation;

    public class AirgateConnection : EthernetConnection
    {
        private readonly string _airgateId;
        /// <summary>
        /// True only while WriteAirgateId runs; CreateMessage and ReadMessage check it to choose
        /// between airgate and base messages.
        /// </summary>
        private bool _writingAirgateId;

        public AirgateConnection(string hostname, int port, string airgateId, TimeoutSettings timeoutSettings)
            : base(hostname, port, timeoutSettings)
        {
            _airgateId = airgateId;
        }

        protected override void Initialize(IContext context)
        {
            try
            {
                WriteAirgateId(_airgateId, context);
            }
            catch
            {
                IsConnected = false;
                throw;
            }
            base.Initialize(context);
        }

        private void WriteAirgateId(string airgateId, IContext context)
        {
            try
            {
                _writingAirgateId = true;

                var airgateIdAsByteArray = airgateId.ToByteArray(32);
                WriteObject(CommunicationObject.AirgateName, 1, airgateIdAsByteArray, context);
            }

            finally
            {
                // Cleared in finally so a failed write cannot leave later exchanges in airgate
                // format.
                _writingAirgateId = false;
            }
        }

        protected override Message CreateMessage(Message.Parameters parameters)
        {
            // Airgate messages are built with both extra arguments as zero.
            return _writingAirgateId ? new AirgateMessage(parameters, 0, 0) : base.CreateMessage(parameters);
        }

        protected override Message ReadMessage()
        {
            return _writingAirgateId ? AirgateMessage.Load(ReadMessageBytes(9, AirgateMessage.GetDataLength)) : base.ReadMessage();
        }

        public override string ToString()
        {
            return "Airgate connection (" + _airgateId + ")";
        }
    }
}
