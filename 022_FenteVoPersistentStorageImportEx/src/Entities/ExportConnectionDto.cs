/*
 * Exports a ConnectionDto whose credentials are written only on request. The access code depends
 * on a flag stored by GetExportEntityNode, while User and UserPassword depend on addSensitiveInfo.
 * Flat settings go into EntityParameters, and each transport variant that is present (direct,
 * internet, airgate, HID) becomes one inner type named after it. Both lists are then handed to the
 * base class's GetEntityNode, which builds the node.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using DtoObjectsInfo = FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportConnectionDto : DataExportControllerIdDto
    {
        /// <summary>
        /// Carries the addAccessCode argument into GetEntityNode, whose signature has no such
        /// parameter. It starts false and keeps the last stored value between calls.
        /// </summary>
        private bool _addAccessCode;

        public ExportConnectionDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Connection;
        }

        /// <summary>
        /// Stores the flag before delegating, so any GetEntityNode call on this instance from then
        /// on sees the requested access-code setting.
        /// </summary>
        internal override XmlNode GetExportEntityNode(bool addAccessCode = false, bool addSensitiveInfo = false, bool withFieldData = false)
        {
            _addAccessCode = addAccessCode;
            return base.GetExportEntityNode(addAccessCode, addSensitiveInfo, withFieldData);
        }

        /// <summary>
        /// Both lists are cleared first, so a null entity, or one that is not a ConnectionDto,
        /// returns null with nothing left in them.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            ConnectionDto connection = Entity as ConnectionDto;

            EntityParameters.Clear();
            EntityInnerTypes.Clear();

            if (connection == null)
                return null;

            EntityParameters.Add(new Parameter("ControllerAddress", connection.ControllerAddress.ToString()));
            // Sensitive values are opt-in: with addSensitiveInfo false, neither User nor
            // UserPassword is written, even when they are set.
            if (addSensitiveInfo && connection.User != null)
                EntityParameters.Add(new Parameter("User", connection.User));
            // Selection and ConnType are written as numbers from GetHashCode, not by enum name.
            EntityParameters.Add(new Parameter("Selection", connection.Selection.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("ConnType", connection.ConnType.GetHashCode().ToString()));
            // AccessCode is written only when the stored flag is true and the connection has a
            // code.
            if ((_addAccessCode && connection.AccessCode != null))
                EntityParameters.Add(new Parameter("AccessCode", connection.AccessCode.ToString()));
            if (addSensitiveInfo && connection.UserPassword != null)
                EntityParameters.Add(new Parameter("UserPassword", connection.UserPassword.ToString()));
            EntityParameters.Add(new Parameter("AppTypeCreated", connection.AppTypeCreated.ToString()));
            EntityParameters.Add(new Parameter(DtoObjectsInfo.ConnectionDtoInfo.EnableConnection, connection.EnableConnection.ToString()));
            EntityParameters.Add(new Parameter("ConnType", connection.ConnType.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("IsEditedByUser", connection.IsEditedByUser.ToString()));
            if (connection.Name != null)
                EntityParameters.Add(new Parameter("Name", connection.Name));

            // Each variant helper ignores a null argument, so only the transports set on this
            // connection produce inner types.
            AddDirectToInnerTypes(connection.Direct);
            AddInternetToInnerTypes(connection.Internet);
            AddAirgateToInnerTypes(connection.Airgate);
            AddHidToInnerTypes(connection.Hid);
            return base.GetEntityNode(addSensitiveInfo);
        }

        /// <summary>
        /// The "Direct" entry, with its ComPort, is added whenever the object exists.
        /// </summary>
        private void AddDirectToInnerTypes(ConnDirect conn)
        {
            if (conn != null)
            {
                InnerType ct = new InnerType("Direct");
                ct.AddParameter("ComPort", conn.ComPort.ToString());

                EntityInnerTypes.Add(ct);
            }
        }

        private void AddHidToInnerTypes(ConnHid conn)
        {
            if (conn != null)
            {
                InnerType ct = new InnerType("Hid");
                ct.AddParameter("SerialNumber", conn.SerialNumber);

                EntityInnerTypes.Add(ct);
            }
        }

        /// <summary>
        /// IpAddress is optional, while Port is a value field and is always written.
        /// </summary>
        private void AddInternetToInnerTypes(ConnInternet conn)
        {
            if (conn != null)
            {
                InnerType ct = new InnerType("Internet");
                if (conn.IpAddress != null)
                    ct.AddParameter("IpAddress", conn.IpAddress.ToString());
                ct.AddParameter("Port", conn.Port.ToString());

                if (ct.Parameters.Count > 0)
                    EntityInnerTypes.Add(ct);
            }
        }

        /// <summary>
        /// AirgateId and AirgateServerAddress are written only when non-null, and Port always.
        /// </summary>
        private void AddAirgateToInnerTypes(ConnAirgate conn)
        {
            if (conn != null)
            {
                InnerType ct = new InnerType("Airgate");
                if (conn.AirgateId != null)
                    ct.AddParameter("AirgateId", conn.AirgateId);
                if (conn.AirgateServerAddress != null)
                    ct.AddParameter("AirgateServerAddress", conn.AirgateServerAddress);
                ct.AddParameter("Port", conn.Port.ToString());

                if (ct.Parameters.Count > 0)
                    EntityInnerTypes.Add(ct);
            }
        }
    }
}
