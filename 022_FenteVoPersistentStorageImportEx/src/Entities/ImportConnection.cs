/*
 * Reads a connection record from the import XML into a ConnectionDto. SetValue fills top-level
 * fields, parsing Selection and ConnType as enums and passing unknown names to the inherited
 * SetValue. LoadInnerType picks one of four loaders by element type (Direct, Internet, Airgate,
 * Hid); each builds a fresh sub-object from the node's parameter children and assigns it to the
 * matching DTO property. Only the Internet loader checks the result of setting a value and logs an
 * error when it fails.
 */
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using DtoObjectsInfo = FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo;
using System;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportConnection : DataControllerId
    {
        public ImportConnection(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            return new ConnectionDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Connection;
        }

        /// <summary>
        /// Type names match case-insensitively; an element whose type is none of the four is
        /// ignored.
        /// </summary>
        protected override void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
        {
            if (type.Equals("Direct", StringComparison.InvariantCultureIgnoreCase))
            {
                LoadConnDirect(inputItem, node);
            }
            else if (type.Equals("Internet", StringComparison.InvariantCultureIgnoreCase))
            {
                LoadConnInternet(inputItem, node);
            }
            else if (type.Equals("Airgate", StringComparison.InvariantCultureIgnoreCase))
            {
                LoadConnAirgate(inputItem, node);
            }
            else if (type.Equals("Hid", StringComparison.InvariantCultureIgnoreCase))
            {
                LoadConnHid(inputItem, node);
            }
        }

        /// <summary>
        /// Builds a new ConnDirect each call, so only ComPort from this node is set and all other
        /// fields keep their defaults.
        /// </summary>
        private void LoadConnDirect(ItemDto inputItem, XmlNode inputNode)
        {
            ConnectionDto item = inputItem as ConnectionDto;
            ConnDirect conDirect = new ConnDirect();

            foreach (XmlNode node in inputNode.ChildNodes)
            {
                // Like every loader here, it skips children that are not parameter elements or
                // whose value attribute fails AttributeIsOk.
                if (!XmlFileConsts.CheckNodeAndName(node, XmlFileConsts.TagParameter) ||
                    !XmlFileConsts.AttributeIsOk(node.Attributes[XmlFileConsts.AttValue]))
                    continue;

                string name = node.Attributes[XmlFileConsts.AttName].Value;
                string value = node.Attributes[XmlFileConsts.AttValue].Value;

                if (name.Equals("ComPort", StringComparison.InvariantCultureIgnoreCase))
                {
                    Validation.SetValue(x => conDirect.ComPort = x, value);
                }
            }

            // The property is replaced, not merged: if the file holds two Direct nodes, the second
            // one's settings are what remain.
            item.Direct = conDirect;
        }
        
        /// <summary>
        /// Same pattern as LoadConnDirect, reading only SerialNumber and replacing any earlier Hid
        /// value.
        /// </summary>
        private void LoadConnHid(ItemDto inputItem, XmlNode inputNode)
        {
            ConnectionDto item = inputItem as ConnectionDto;
            ConnHid conHid = new ConnHid();

            foreach (XmlNode node in inputNode.ChildNodes)
            {
                if (!XmlFileConsts.CheckNodeAndName(node, XmlFileConsts.TagParameter) ||
                    !XmlFileConsts.AttributeIsOk(node.Attributes[XmlFileConsts.AttValue]))
                    continue;

                string name = node.Attributes[XmlFileConsts.AttName].Value;
                string value = node.Attributes[XmlFileConsts.AttValue].Value;

                if (name.Equals("SerialNumber", StringComparison.InvariantCultureIgnoreCase))
                {
                    Validation.SetValue(x => conHid.SerialNumber = x, value);
                }
            }

            item.Hid = conHid;
        }

        /// <summary>
        /// The one loader that reports bad values: a failed conversion writes an error to the log
        /// and the loop goes on to the next parameter.
        /// </summary>
        private void LoadConnInternet(ItemDto inputItem, XmlNode inputNode)
        {
            ConnectionDto item = inputItem as ConnectionDto;
            ConnInternet connInternet = new ConnInternet();

            foreach (XmlNode node in inputNode.ChildNodes)
            {
                if (!XmlFileConsts.CheckNodeAndName(node, XmlFileConsts.TagParameter) ||
                    !XmlFileConsts.AttributeIsOk(node.Attributes[XmlFileConsts.AttValue]))
                    continue;

                string name = node.Attributes[XmlFileConsts.AttName].Value;
                string value = node.Attributes[XmlFileConsts.AttValue].Value;

                if (name.Equals("IpAddress", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The invalid value is quoted in the logged message through the
                    // InvalidParameter resource format, e.g. name "IpAddress" and the rejected
                    // text.
                    if (!Validation.SetValue(x => connInternet.IpAddress = x, value))
                        LogMessage(LogLevel.Error,  string.Format(Resources.InvalidParameter, "IpAddress", value));
                }
                else if (name.Equals("Port", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Port is passed the extra arguments 65535 and -1; when SetValue returns false
                    // the value is logged as invalid and the port keeps its default.
                    if (!Validation.SetValue(x => connInternet.Port = x, value, 65535, -1))
                        LogMessage(LogLevel.Error, string.Format(Resources.InvalidParameter, "Port", value));
                }
            }

            // Assigned even when some parameters failed, so a partly filled ConnInternet still
            // replaces any earlier one.
            item.Internet = connInternet;
        }

        /// <summary>
        /// Reads three parameters into a new ConnAirgate; unlike the Internet loader its Port is
        /// set without extra arguments and failures are not logged.
        /// </summary>
        private void LoadConnAirgate(ItemDto inputItem, XmlNode inputNode)
        {
            ConnectionDto item = inputItem as ConnectionDto;
            ConnAirgate connAirgate = new ConnAirgate();

            foreach (XmlNode node in inputNode.ChildNodes)
            {
                if (!XmlFileConsts.CheckNodeAndName(node, XmlFileConsts.TagParameter) ||
                    !XmlFileConsts.AttributeIsOk(node.Attributes[XmlFileConsts.AttValue]))
                    continue;

                string name = node.Attributes[XmlFileConsts.AttName].Value;
                string value = node.Attributes[XmlFileConsts.AttValue].Value;

                if (name.Equals("AirgateId", StringComparison.InvariantCultureIgnoreCase))
                {
                    Validation.SetValue(x => connAirgate.AirgateId = x, value);
                }
                else if (name.Equals("AirgateServerAddress", StringComparison.InvariantCultureIgnoreCase))
                {
                    Validation.SetValue(x => connAirgate.AirgateServerAddress = x, value);
                }
                else if (name.Equals("Port", StringComparison.InvariantCultureIgnoreCase))
                {
                    Validation.SetValue(x => connAirgate.Port = x, value);
                }
            }

            // Replaces any Airgate sub-object set by an earlier node of the same type.
            item.Airgate = connAirgate;
        }

        /// <summary>
        /// Names are compared case-insensitively; the matched fields cover identity, credentials
        /// and the connection kind.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = inputItem as ConnectionDto;

            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Name = x, value);
            }
            else if (name.Equals("ControllerAddress", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.ControllerAddress = x, value);
            }
            else if (name.Equals("User", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.User = x, value);
            }
            else if (name.Equals("Selection", StringComparison.InvariantCultureIgnoreCase))
            {
                // Selection and ConnType are parsed into their enums through SetEnum rather than
                // stored as text.
                Validation.SetEnum<ConnectionTypes>(x => item.Selection = x, value);
            }
            else if (name.Equals("AccessCode", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.AccessCode = x, value);
            }
            else if (name.Equals("UserPassword", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.UserPassword = x, value);
            }
            else if (name.Equals("AppTypeCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.AppTypeCreated = x, value);
            }
            else if (name.Equals(DtoObjectsInfo.ConnectionDtoInfo.EnableConnection, StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.EnableConnection = x, value);
            }
            else if (name.Equals("ConnType", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum<ConnTypes>(x => item.ConnType = x, value);
            }
            else if (name.Equals("IsEditedByUser", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.IsEditedByUser = x, value);
            }
            else
            {
                // Names not matched above go to the inherited SetValue.
                base.SetValue(item, name, value);
            }
        }
    }
}
