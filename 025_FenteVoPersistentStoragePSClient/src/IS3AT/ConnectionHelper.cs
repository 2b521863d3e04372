using System;
using System.Net;
using System.ServiceModel;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
    /// <summary>
    /// This class is holding all required methods to work with Connection objects
    /// </summary>
    public class ConnectionHelper : BaseHelperClass
    {
        /// <summary>
        /// Creates the default connection dto.
        /// </summary>
        /// <param name="connType">Type of the conn.</param>
        /// <returns></returns>
        private ConnectionDto CreateDefautConnectionDto(ConnTypes connType)
        {
            // Each call makes a new Guid, so a default connection is never shared between calls.
            // It selects Internet on port 23 at the default address and sets up a relay entry on
            // port 44445 with an empty first field.
            return new ConnectionDto(Guid.NewGuid())
            {
                Selection = ConnectionTypes.Internet,
                Internet = new ConnInternet(_defaultConnectionIpAdderss, 23),
                ConnType = connType,
                Airgate = new ConnAirgate("", AirgateDefaultServer, 44445)
            };
        }

        /// <summary>
        /// Default relay host written into every newly created connection.
        /// </summary>
        private const string AirgateDefaultServer = "relay.example";

        /// <summary>
        /// The singleton instance of connection helper
        /// </summary>
        private static readonly ConnectionHelper Instance = new ConnectionHelper();

        /// <summary>
        /// Default conection Ip address, used to create new connections for controllers
        /// </summary>
        private readonly IPAddress _defaultConnectionIpAdderss = IPAddress.Any;

        /// <summary>
        /// Event is invoked when connection is updated
        /// </summary>
        public event ConnectionUpdatedEventHandler ConnectionUpdated;


        /// <summary>
        /// Event handler for client DataUpdated event 
        /// </summary>
        /// <param name="type">Type of the core object.</param>
        /// <param name="itemId">The item identifier.</param>
        private void EventClient_DataUpdated(CoreObjectType type, Guid itemId)
        {
            // Only connection changes are forwarded, and only when something is subscribed; the
            // connection is read back from storage before the event is raised.
            if (type == CoreObjectType.Connection && ConnectionUpdated != null)
            {
                ConnectionUpdated(this, new ConnectionUpdatedEventArgs(GetConnection(itemId)));
            }
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>ConnectionDto</returns>
        public ConnectionDto GetConnection(Guid id)
        {
            return PSClient.GetSingle(CoreObjectType.Connection, id) as ConnectionDto;
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="connType">connection type</param>
        /// <returns>ConnectionDto</returns>
        public ConnectionDto GetConnection(ControllerDto controller, ConnTypes connType)
        {
            // Both lists are loaded fresh on each call; either one may be null when nothing is
            // returned.
            var connections = GetConnectionsFromPs();
            var controllers = GetControllersFromPs();

            return GetConnection(controller, connType, connections, controllers);
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="connType">connection type</param>
        /// <param name="connections">list of cached connections</param>
        /// <param name="controllers">The controllers.</param>
        /// <returns>ConnectionDto</returns>
        private ConnectionDto GetConnection(ControllerDto controller, ConnTypes connType, List<ConnectionDto> connections, List<ControllerDto> controllers)
        {
            // With no client registered, null is returned.
            if (PSClient != null)
            {
                // The controller is looked up again by id, so the stored child links are used
                // rather than those on the argument.
                ControllerDto castedController = GetControllerById(controller.Id, controllers);

                //Check for controller
                if (castedController == null) return null;

                var existingConnections = connections;
                if (existingConnections != null)
                {
                    //check for existing connection
                    ConnectionDto result = null;
                    // A connection counts only if it is linked to this controller and has the
                    // requested type; the first such match is taken.
                    if (castedController.Childs.ContainsKey(CoreObjectType.Connection))
                    {
                        result =
                           existingConnections.FirstOrDefault(
                               p =>
                                   p.ConnType == connType &&
                                   castedController.Childs[CoreObjectType.Connection].Contains(p.Id));
                    }
                    if (result != null) return result;

                    //connection not found, create new
                    var connectionDto = CreateDefautConnectionDto(connType);
                    //persist connection
                    var childrenIds = new SerializableDictionary<CoreObjectType, List<Guid>>()
                {
                    {
                        CoreObjectType.Controller,
                        new List<Guid>
                        {
                            castedController.Id
                        }
                    }
                };
                    // A missing connection is created and linked to the controller. If Add fails,
                    // null is returned, so callers may see null even though the controller exists.
                    if (PSClient.Add(CoreObjectType.Connection, connectionDto, childrenIds))
                        return connectionDto;
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the connections according to structure.
        /// </summary>
        /// <param name="structure">The structure.</param>
        /// <param name="connType">Type of the conn.</param>
        /// <returns></returns>
        public Dictionary<Guid, ConnectionDto> GetConnectionsAccordingToStructure(Structure structure, ConnTypes connType)
        {
            if (structure != null)
            {
                var allConnections = GetConnectionsFromPs();
                var allControllers = GetControllersFromPs();

                return GetConnectionsAccordingToStructure(structure, connType, allConnections, allControllers);
            }
            return null;
        }
        /// <summary>
        /// Returns actual connection Types - IS3 or IS3.AT
        /// </summary>
        /// <returns></returns>
        public ConnTypes? GetConnTypes()
        {
            // Without an active server the type cannot be determined, and null is returned.
            if (PSClient.ServerActive())
            {
                object settingValue;
                var result = PSClient.GetObjectSettings(out settingValue, "EnableAlternative",
                    ComponentsGuids.ConnectionManager);
                // Only a setting read that succeeds and holds a boolean true selects AT; anything
                // else falls back to Fentevo.
                if (result && settingValue is bool && (bool)settingValue)
                    return ConnTypes.AT;
                return ConnTypes.Fentevo;
            }
            return null;

        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <param name="structure">affiliated structure</param>
        /// <param name="connType">connection type</param>
        /// <param name="connections">list of cached connections</param>
        /// <param name="controllers">list of cached controllers</param>
        /// <returns>ConnectionDto</returns>
        private Dictionary<Guid, ConnectionDto> GetConnectionsAccordingToStructure(Structure structure, ConnTypes connType,
            List<ConnectionDto> connections, List<ControllerDto> controllers)
        {
            var result = new Dictionary<Guid, ConnectionDto>();
            if (connections == null)
                connections = GetConnectionsFromPs();
            if (connections != null)
            {
                if (structure.ChildControllers != null)
                {
                    foreach (var controller in structure.ChildControllers)
                    {
                        var conn = GetConnection(controller, connType, connections, controllers);
                        // One controller without a connection makes the whole structure result
                        // null.
                        if (conn == null) return null;
                        // Removing a used connection means two controllers never receive the same
                        // connection object from the shared list.
                        result.Add(controller.Id, conn);
                        //we already used connection, so remove it from the list so previous connection are not taken
                        connections.Remove(conn);
                    }
                    //ChildGroups check
                    if (structure.ChildGroups != null && structure.ChildGroups.Count > 0)
                    {
                        foreach (var childGroup in structure.ChildGroups)
                        {
                            // Child groups get the same, already shrunk list, so connections
                            // handed out higher up are not reused further down.
                            var innerGroupControllersConnections = GetConnectionsAccordingToStructure(childGroup, connType, connections, controllers);
                            if (innerGroupControllersConnections == null) return null;
                            // If a controller id is already in the result, Union keeps both
                            // distinct pairs and ToDictionary then throws.
                            result = result.Union(innerGroupControllersConnections).ToDictionary(k => k.Key, v => v.Value);
                        }
                    }
                }
                // A structure with no child controllers gives back an empty dictionary, not null.
                return result;
            }
            return null;
        }

        /// <summary>
        /// Get cached connections.
        /// </summary>
        /// <returns></returns>
        private List<ConnectionDto> GetConnectionsFromPs()
        {
            //requesting all connections
            var connections = PSClient.SelectAll(CoreObjectType.Connection);
            //get conenction for controller according to requested connection type
            if (connections != null)
                return connections.Cast<ConnectionDto>().ToList();
            return null;
        }

        /// <summary>
        /// Get controller by id, prefering cached controllers
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="controllers"></param>
        /// <returns></returns>
        private ControllerDto GetControllerById(Guid id, List<ControllerDto> controllers = null)
        {
            // When no cached list is supplied, the controller is read from storage instead.
            if (controllers == null)
                return PSClient.GetSingle(CoreObjectType.Controller, id) as ControllerDto;
            return controllers.FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// Get cached controllers.
        /// </summary>
        /// <returns></returns>
        private List<ControllerDto> GetControllersFromPs()
        {
            var controllers = PSClient.SelectAll(CoreObjectType.Controller);
            if (controllers != null)
                return controllers.Cast<ControllerDto>().ToList();
            return null;
        }

        #region Singleton

        /// <summary>
        /// Public method used for getting singleton instance of connection 
        /// helper class.
        /// </summary>
        /// <returns></returns>
        public static ConnectionHelper GetInstance()
        {
            return Instance;
        }
        #endregion
        /// <inheritdoc />
        public override void RegisterPsClient(PsClient client, WcfEventClient eventClient = null)
        {
            // The base registration runs first; only then is the update event hooked, so the
            // client is set before any event can arrive.
            base.RegisterPsClient(client, eventClient);
            if (eventClient != null)
            {
                // This handler is added on every registration and is never removed here, so
                // registering twice raises the event twice.
                eventClient.DataUpdated += EventClient_DataUpdated;
            }
        }
        /// <inheritdoc />
        protected override CoreObjectType DataType => CoreObjectType.Connection;
    }
}
