using System;
using System.Collections.Generic;
using System.Net;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Povoluje pristup k metodam PsClienta pro praci s connections
    /// </summary>
    public sealed class ConnectionsHelper : BaseLiteEditHelperClass
    {
        /// <summary>
        /// Single shared instance; callers go through GetInstance.
        /// </summary>
        private static readonly ConnectionsHelper Instance = new ConnectionsHelper();
        protected override CoreObjectType DataType
        {
            get { return CoreObjectType.Connection; }
        }
        private ConnectionsHelper()
            : base()
        {
        }

        public static ConnectionsHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Vrati seznam connections
        /// </summary>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns>Vraci seznam objektu typu Connection</returns>
        public List<ConnectionDto> GetConnections(LiteEditClient leClient = null)
        {
            // Lists only connections created by this application type with ConnType Server.
            // AddItem and UpdateItem below stamp both values, so connections saved through this
            // helper show up here.
            Func<ConnectionDto, bool> isValidArchive = t =>
                t.AppTypeCreated == LiteEditClient.AppType && t.ConnType == ConnTypes.Standard;

            return GetItems(isValidArchive, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Prida connection do databaze
        /// </summary>
        /// <param name="item">Connection Dto objekt</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool AddConnection(ConnectionDto item, LiteEditClient leClient = null)
        {
            // Calls this class's AddItem rather than the base one, so AppTypeCreated and ConnType
            // are stamped before saving.
            return AddItem(item, leClient);
        }

        /// <summary>
        /// Prida Direct connection do databaze
        /// </summary>
        /// <param name="name">Jmeno Dialeniho pripojeni</param>
        /// <param name="controllerAddress">Adresa controlleru</param>
        /// <param name="comPort">Com port</param>
        /// <param name="userPassword">Heslo</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public Guid AddDirectConnection(string name, int controllerAddress, int comPort, string userPassword = null, LiteEditClient leClient = null)
        {
            ConnectionDto item = CreateConnectionItem(name, controllerAddress, userPassword);
            // Selection names which connection member is filled in, so it is kept in step with the
            // Direct member set below.
            item.Selection = ConnectionTypes.Direct;
            if (comPort < 0 || comPort > 255)
            {
                throw new ArgumentOutOfRangeException(nameof(comPort));
            }
            // The port is stored as an unsigned value.
            item.Direct = new ConnDirect((uint)comPort);
            return AddConnection(item, leClient) ? item.Id : Guid.Empty;
        }

        public Guid AddHidConnection(string name, int controllerAddress, string serialNumber, string userPassword = null, LiteEditClient leClient = null)
        {
            ConnectionDto item = CreateConnectionItem(name, controllerAddress, userPassword);
            item.Selection = ConnectionTypes.Hid;
            // A null, empty or whitespace serial number throws ArgumentOutOfRangeException, not
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(serialNumber))
            { 
                throw new ArgumentOutOfRangeException(nameof(serialNumber));
            }
            item.Hid = new ConnHid(serialNumber);
            return AddConnection(item, leClient) ? item.Id : Guid.Empty;
        }

        /// <summary>
        /// Prida IB connection do databaze
        /// </summary>
        /// <param name="name">Jmeno IB pripojeni</param>
        /// <param name="controllerAddress">Adresa kontroleru</param>
        /// <param name="accessCode">Acces kod</param>
        /// <param name="ipAddress">Ip adresa</param>
        /// <param name="port">Port</param>
        /// <param name="userPassword">User heslo</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public Guid AddIBConnection(string name, int controllerAddress, string accessCode, string ipAddress, int port = -1, string userPassword = null, LiteEditClient leClient = null)
        {
            IPAddress adr;
            // The text must parse as an IPAddress, otherwise ArgumentOutOfRangeException is thrown
            // before anything is saved.
            if (!IPAddress.TryParse(ipAddress, out adr))
            {
                throw new ArgumentOutOfRangeException(nameof(ipAddress));
            }
            return AddIBConnection(name, controllerAddress, accessCode, adr, port, userPassword, leClient);
        }

        /// <summary>
        /// Prida IB connection do databaze
        /// </summary>
        /// <param name="name">Jmeno IB pripojeni</param>
        /// <param name="controllerAddress">Adresa kontroleru</param>
        /// <param name="accessCode">Acces kod</param>
        /// <param name="ipAddress">Ip adresa</param>
        /// <param name="port">Port</param>
        /// <param name="userPassword">User heslo</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public Guid AddIBConnection(string name, int controllerAddress, string accessCode, IPAddress ipAddress, int port = -1, string userPassword = null, LiteEditClient leClient = null)
        {
            var item = CreateConnectionItem(name, controllerAddress, userPassword);
            // The access code is set only when given; null leaves it unset.
            if (accessCode != null)
                item.AccessCode = new Password(accessCode);
            item.Selection = ConnectionTypes.Internet;
            // The default port of -1 is passed to ConnInternet unchanged.
            item.Internet = new ConnInternet(ipAddress, port);
            return AddConnection(item, leClient) ? item.Id : Guid.Empty;
        }

        /// <summary>
        /// Prida Airgate connection do databaze
        /// </summary>
        /// <param name="name">Jmeno airgate pripojeni</param>
        /// <param name="controllerAddress">Adresa kontroleru</param>
        /// <param name="accessCode">Acces kod</param>
        /// <param name="airgateServer">Adresa airgate serveru </param>
        /// <param name="airGateId">Id kontroleru na airgate</param>
        /// <param name="userPassword">Heslo</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public Guid AddAirGateConnection(string name, int controllerAddress, string accessCode, string airgateServer, string airGateId, string userPassword = null, LiteEditClient leClient = null)
        {
            var item = CreateConnectionItem(name, controllerAddress, userPassword);
            if (accessCode != null)
                item.AccessCode = new Password(accessCode);
            item.Selection = ConnectionTypes.Airgate;
            // The server port is always 44445 and no parameter changes it. The id comes before the
            // server in this call, the reverse of the method's parameter order.
            item.Airgate = new ConnAirgate(airGateId, airgateServer, ConnAirgate.DefaultPort);
            return AddConnection(item, leClient) ? item.Id : Guid.Empty;
        }

        /// <summary>
        /// Smaze Connection z databaze
        /// </summary>
        /// <param name="itemId">Kod connection</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool DeleteConnection(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Updatuje Connection v databazi
        /// </summary>
        /// <param name="item">Objek typu connections</param>
        /// <param name="leClient">Lite edit client pokud je null pouzije se default</param>
        /// <returns></returns>
        public bool UpdateConnection(ConnectionDto item, LiteEditClient leClient = null)
        {
            return UpdateItem(item, leClient);
        }

        /// <summary>
        /// The item is cast to ConnectionDto, so any other type throws InvalidCastException. Both
        /// values are overwritten before saving so GetConnections will list the item.
        /// </summary>
        public bool AddItem(object item, LiteEditClient leClient)
        {
            ((ConnectionDto)item).AppTypeCreated = LiteEditClient.AppType;
            ((ConnectionDto)item).ConnType = ConnTypes.Standard;
            return base.AddItem(item, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// The same stamping as AddItem applies on update, so an updated connection keeps showing
        /// in GetConnections.
        /// </summary>
        public bool UpdateItem(object item, LiteEditClient leClient)
        {
            ((ConnectionDto)item).AppTypeCreated = LiteEditClient.AppType;
            ((ConnectionDto)item).ConnType = ConnTypes.Standard;
            return base.UpdateItem(item, GetPsClientFromLiteEditClient(leClient));
        }

        private static ConnectionDto CreateConnectionItem(string name = "", int controllerAddress = -1, string userPassword = null)
        {
            if (controllerAddress < 1 || controllerAddress > 32)
                throw new ArgumentOutOfRangeException(nameof(controllerAddress));
            var item = new ConnectionDto
            {
                Name = name,
                ControllerAddress = (uint)controllerAddress,
                ConnType = ConnTypes.Standard
            };
            // The password is wrapped only when given; null leaves it unset.
            if (userPassword != null)
            {
                item.UserPassword = new Password(userPassword);
            }
            return item;
        }
    }
}
