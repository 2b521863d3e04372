/*
 * Opens, shares and closes controller connections for registered clients. Each Open method
 * describes its transport in a ConnectionInfo and passes it to the private GetConnection.
 * GetConnection either reuses a stored connection with the same proxy identification and
 * controller address, or creates, initializes and stores a new one, and then links the client to
 * it through the record links. The global _lock guards the shared collections, while a lock per
 * proxy identification serializes attempts on the same port, host or device. A timer makes the
 * record links collect idle links at CollectInterval and is stopped on suspend and restarted on
 * resume. Clients must call RegisterNewClient first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FenteVo.Communication.ConnectionManager.Archive;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Communication.ConnectionManager.Settings;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using log4net;
using Microsoft.Win32;

namespace FenteVo.Communication.ConnectionManager
{
    public class ConnectionManager
    {
		private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionManager));
		private readonly ControllerConnectionCollection _controllerConnections = new ControllerConnectionCollection();
		private readonly RecordLinkCollection _recordLinks;
        /// <summary>
        /// Identifiers of connections now being created; a second request with an identifier
        /// already in this set fails instead of creating a duplicate.
        /// </summary>
        private readonly HashSet<Guid> _openingConnections = new HashSet<Guid>();
        private readonly Timer _collectingTimer;
		private readonly object _lock = new object();
	    /// <summary>
	    /// One lock object per proxy identification, created on demand by GetLockForConnection.
	    /// </summary>
	    private readonly Dictionary<string, object> _locks = new Dictionary<string, object>();

        public ClientList Clients { get; }

        public TimeSpan CollectInterval { get; }

		public ConnectionManager(TimeSpan? collectingInterval = null)
        {
			Clients = new ClientList();
			_recordLinks = new RecordLinkCollection(Clients, _controllerConnections);
            // Without an explicit interval, the KeepOpenInterval from the global connection
            // settings in the database is used.
            CollectInterval = collectingInterval ?? GetDefaultCollectingInterval();
			
            // The interval is given for both the first run and the repeat, matching the Change
            // call on resume.
            _collectingTimer = ThreadingTimerUtils.CreateStatelessTimer(Collect, CollectInterval, CollectInterval);
			// The per-proxy lock is dropped when its connection leaves the collection, so entries
			// for closed ports and hosts do not pile up.
			_controllerConnections.ConnectionRemoved += connection => _locks.Remove(connection.Proxy.Identification);

			SystemEvents.PowerModeChanged += SystemEventsPowerModeChanged;
        }

	    private static TimeSpan GetDefaultCollectingInterval()
	    {
		    var settings = new ConnectionSettings { GlobalSettings = DatabaseFacade.GetGlobalConnectionSettings() };
		    var intervalValue = settings.GetValue(s => s.KeepOpenInterval);

		    return intervalValue;
	    }

		private void SystemEventsPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            Log.Info($"Power mode changed to {e.Mode}");

            switch (e.Mode)
            {
                case PowerModes.Resume:
                    _collectingTimer.Change(CollectInterval, CollectInterval);
                    break;
                case PowerModes.Suspend:
                    // Infinite for both values stops Collect; the empty lock below then blocks
                    // until any thread holding _lock releases it, so an open or close in progress
                    // completes before the suspend handler returns.
                    _collectingTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    // to avoid opening during suspend
                    lock (_lock)
                    {
                    }
                    break;
                case PowerModes.StatusChange:
                    break;
                default:
                    // Any power mode other than the three handled ones throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Closing only removes the link between this client and the connection; what happens to
        /// the connection itself is left to the record links. Unknown ids throw
        /// ConnectionException.
        /// </summary>
        public void CloseConnection(Guid connectionId, Guid clientId)
        {
            lock (_lock)
            {
                var client = GetClient(clientId);
                var connection = GetConnection(connectionId);

                _recordLinks.Remove(client, connection);
            }
        }

        /// <summary>
        /// An unknown id throws from GetConnection before the record links are touched.
        /// </summary>
        public void KeepOpen(Guid connectionId)
        {
            var connection = GetConnection(connectionId);
            _recordLinks.KeepOpen(connection);
        }

	    /// <summary>
	    /// The airgate id alone is the proxy identification, and without settings the default
	    /// Ethernet timeouts are used.
	    /// </summary>
	    public Guid OpenAirgate(string airgateHostname, int port, string airgateId, string accessCode,
            byte controllerAddress, Guid clientId, IContext context, ConnectionSettings settings, Guid requestedConnectionIdentifier = default(Guid))
	    {
		    var info = new ConnectionInfo
			{
				Create = () => new AirgateConnection(airgateHostname, port, airgateId, settings?.MergedEthernetTimeouts ?? EthernetConnection.DefaultTimeouts),
				ProxyIdentification = airgateId,
				ControllerAddress = controllerAddress,
				Settings = settings,
				AccessCode = accessCode,
				ConnectionIdentifier = requestedConnectionIdentifier
		    };

		    var connection = GetConnection(clientId, info, context);
		    return connection.Identifier;
	    }

		/// <summary>
		/// No controller address or access code is set, so an archive is found again by archiveId
		/// with a null address.
		/// </summary>
		public Guid OpenArchive(Guid clientId, Stream archive, string archiveId, IContext context, ConnectionSettings settings, Guid requestedConnectionIdentifier = default(Guid))
	    {
		    var info = new ConnectionInfo
			{
				Create = () => new ConnectionArchive(archive),
				ProxyIdentification = archiveId,
				Settings = settings,
				ConnectionIdentifier = requestedConnectionIdentifier
		    };

		    var connection = GetConnection(clientId, info, context);
		    return connection.Identifier;
	    }

	    public Guid OpenEthernet(string hostname, int port, string accessCode, byte controllerAddress, Guid clientId, IContext context,
		    ConnectionSettings settings, Guid requestedConnectionIdentifier = default(Guid))
	    {
		    var info = new ConnectionInfo
			{
				Create = () => new EthernetConnection(hostname, port, settings?.MergedEthernetTimeouts ?? EthernetConnection.DefaultTimeouts),
				ProxyIdentification = $"{hostname} {port}",
				ControllerAddress = controllerAddress,
				Settings = settings,
				AccessCode = accessCode,
				ConnectionIdentifier = requestedConnectionIdentifier
		    };

		    var connection = GetConnection(clientId, info, context);
		    return connection.Identifier;
	    }

		public Guid OpenRs232(string comPort, byte controllerAddress, Guid clientId, IContext context,
			ConnectionSettings settings, Guid requestedConnectionIdentifier = default(Guid))
	    {
		    // No access code is passed for serial connections.
		    var info = new ConnectionInfo
			{
				Create = () => new RS232Connection(comPort, settings?.MergedRS232Timeouts ?? RS232Connection.DefaultTimeouts),
				IsBaudRateDetectionRequired = true,
				ProxyIdentification = comPort,
				ControllerAddress = controllerAddress,
				Settings = settings,
				ConnectionIdentifier = requestedConnectionIdentifier
		    };

		    var connection = GetConnection(clientId, info, context);
		    return connection.Identifier;
	    }

		/// <summary>
		/// A null controllerAddress makes GetConnection detect the address; this overload also
		/// stores the description that GetHidDeviceDescriptions returns later.
		/// </summary>
		public Guid OpenHid(HidDeviceDescription hidDeviceDescription, byte? controllerAddress, Guid clientId, IContext context,
			ConnectionSettings settings, Guid requestedConnectionIdentifier = default(Guid))
	    {
		    var info = new ConnectionInfo
			{
				Create = () => new HidConnection(hidDeviceDescription.DevicePath, settings?.MergedHidTimeouts ?? HidConnection.DefaultTimeouts),
				ProxyIdentification = hidDeviceDescription.DevicePath,
				ControllerAddress = controllerAddress,
				Settings = settings,
				HidDeviceDescription = hidDeviceDescription,
				ConnectionIdentifier = requestedConnectionIdentifier
		    };

		    var connection = GetConnection(clientId, info, context);
		    return connection.Identifier;
	    }

		/// <summary>
		/// Same as the overload above but keyed by path alone, with no device description in the
		/// request.
		/// </summary>
		public Guid OpenHid(string devicePath, byte? controllerAddress, Guid clientId, IContext context,
			ConnectionSettings settings, Guid requestedConnectionIdentifier = default(Guid))
	    {
		    var info = new ConnectionInfo
			{
				Create = () => new HidConnection(devicePath, settings?.MergedHidTimeouts ?? HidConnection.DefaultTimeouts),
				ProxyIdentification = devicePath,
				ControllerAddress = controllerAddress,
				Settings = settings,
				ConnectionIdentifier = requestedConnectionIdentifier
		    };

		    var connection = GetConnection(clientId, info, context);
		    return connection.Identifier;
	    }

	    /// <summary>
	    /// The returned Guid is the clientId that every other method here expects.
	    /// </summary>
	    public Guid RegisterNewClient(IContext context, string applicationName)
        {
            var client = new Client(context, applicationName);
            Clients.Add(client);

            return client.Identifier;
        }

	    /// <summary>
	    /// ClientList sends callbacks through Context.Callbacks, so later notifications for this
	    /// client go to the new context.
	    /// </summary>
	    public void UpdateClientContext(Guid clientId, IContext newContext)
	    {
		    var client = GetClient(clientId);
		    client.Context = newContext;
	    }

        /// <summary>
        /// Errors are logged instead of rethrown, since the timer callback has no caller to catch
        /// them and later ticks should still run.
        /// </summary>
        private void Collect()
        {
            ThreadUtils.SetCurrentThreadName(nameof(Collect));

            try
            {
                lock (_lock)
                {
                    _recordLinks.Collect(CollectInterval);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Thread failed.", ex);
            }
        }

        /// <summary>
        /// Unregistered ids throw CMUnregisteredClient rather than returning null.
        /// </summary>
        private Client GetClient(Guid clientId)
        {
            var client = Clients.Find(c => c.Identifier.Equals(clientId));

            if (client == null)
            {
                throw new ConnectionException(InternalError.CMUnregisteredClient);
            }

            return client;
        }

	    /// <summary>
	    /// A missing id is reported as CMConnectionDesynchronization instead of null.
	    /// </summary>
	    public ControllerConnection GetConnection(Guid connectionId)
	    {
			lock (_lock)
		    {
				var connection = _controllerConnections.Find(connectionId);
				if (connection == null)
				{
					throw new ConnectionException(InternalError.CMConnectionDesynchronization);
				}

				return connection;
		    }
	    }
		
		public bool CanBeDiscovered(ControllerType? controllerType, Guid clientId)
		{
			var client = GetClient(clientId);

			// Without a controller type any registered client may discover the device; otherwise
			// ConnectionRestrictor decides for this client.
			return !controllerType.HasValue || ConnectionRestrictor.CanAccessHid(controllerType.Value, client);
		}

		/// <summary>
		/// Reuses or opens the connection described by info for the client. The order matters:
		/// reuse check, identifier reservation, creation and initialization, then storing and
		/// linking under _lock.
		/// </summary>
		private ControllerConnection GetConnection(Guid clientId, ConnectionInfo info, IContext context)
        {
            var client = GetClient(clientId);

			// wait until attempt to make the same connection is finished
			lock (GetLockForConnection(info.ProxyIdentification))
            {
                ControllerConnection connection;

				// look in controller connections
				lock (_lock)
                {
                    // The match uses the controller address too, so two addresses behind one port
                    // give two connections.
                    connection = _controllerConnections.Find(info.ProxyIdentification, info.ControllerAddress);
                    if (connection != null)
                    {
						// A caller that asked for a specific identifier gets an exception carrying
						// the identifier of the connection that already uses this proxy.
						if (info.ConnectionIdentifier != Guid.Empty && connection.Identifier != info.ConnectionIdentifier)
						{
							throw new OpenConnectionException(connection.Identifier);
						}
						
						if (!ConnectionRestrictor.CanAccess(connection, client))
						{
							throw new OpenConnectionException(false);
						}
						
						// A reused connection is not initialized again; the client is only
						// registered and linked.
						connection.RegisterClient(client);
                        _recordLinks.Add(client, connection);

                        return connection;
                    }
                }

				if (info.ConnectionIdentifier == Guid.Empty)
				{
					// The new Guid is written back into info, so the reservation and the cleanup
					// in finally use the same value.
					info.ConnectionIdentifier = Guid.NewGuid();
				}
				if (_controllerConnections.Find(info.ConnectionIdentifier) != null)
				{
					throw new OpenConnectionException();
				}
				bool isNewOpening;
				lock (_lock)
				{
					// Add returns false when the identifier is already being opened, for example
					// by a request for a different proxy that the per-proxy lock does not
					// serialize.
					isNewOpening = _openingConnections.Add(info.ConnectionIdentifier);
				}
				if (!isNewOpening)
				{
					throw new OpenConnectionException();
				}

				try
				{
					// Creation and initialization run outside _lock while only the per-proxy lock
					// is held, so a slow device does not block work on other connections.
					connection = _controllerConnections.Create(info, context);
					try
					{
						connection.RegisterClient(client);
						var proxy = connection.Proxy;
						// Archives skip address detection; other connections detect it only when
						// no address was given, as with a HID request without one.
						if (!connection.IsArchive)
						{
							if (!connection.ControllerAddress.HasValue)
							{
								connection.DetectControllerAddress();
							}
						}

						// The access code is written before initialization, and later requests
						// from the proxy are answered by the connection.
						if (proxy.IsAccessCodeRequired)
						{
							connection.WriteAccessCode(info.AccessCode);
							proxy.AccessCodesRequired += connection.OnAccessCodesRequired;
						}

						if (proxy.IsBaudRateDetectionRequired)
						{
							connection.DetectBaudRate(context);
							// Whether detection is needed comes from the proxy rather than from
							// info, and the flag is set only after detection succeeds.
							proxy.IsBaudRateDetected = true;
						}

						// During initialization, a refreshed description that denies this client
						// access throws, which aborts the open through the catch below.
						EventHandler<ControllerDescriptionRefreshedEventArgs> checkHandler = (sender, args) =>
						{
							if (!ConnectionRestrictor.CanAccess(connection, client))
							{
								throw new OpenConnectionException(false);
							}
						};
						connection.RefreshManager.ControllerDescriptionRefreshed += checkHandler;
						try
						{
							connection.Initialize();
						}
						finally
						{
							// Removing the check in finally limits it to initialization whether
							// Initialize succeeds or fails.
							connection.RefreshManager.ControllerDescriptionRefreshed -= checkHandler;
						}

						// After a successful initialization, later refreshes are checked for every
						// client of the connection.
						connection.RefreshManager.ControllerDescriptionRefreshed += RefreshManagerOnControllerDescriptionRefreshed;

					}
					catch
					{
						// On any failure the half-opened connection is disposed and the exception
						// is rethrown, so it is never added to the collection.
						_controllerConnections.DisposeConnection(connection);
						throw;
					}

					lock (_lock)
					{
						// The connection becomes visible to other lookups only here, after it is
						// fully initialized.
						_controllerConnections.Add(connection);
						Log.Info($"ControllerConnection {connection.Identifier} added");
						_recordLinks.Add(client, connection);

						return connection;
					}
	            }
	            finally
	            {
		            lock (_lock)
		            {
			            // The reservation is released on success and on failure, so a later
			            // request can reuse the identifier.
			            _openingConnections.Remove(info.ConnectionIdentifier);
		            }
	            }
            }
        }

		/// <summary>
		/// Runs after each description refresh. Each client that lost access triggers a
		/// ConnectionAccessRevoked callback through the connection's ClientsContext callbacks, and
		/// then that client's link is closed.
		/// </summary>
		private void RefreshManagerOnControllerDescriptionRefreshed(object sender, ControllerDescriptionRefreshedEventArgs eventArgs)
		{
			var clientsWithoutAccess = eventArgs.Connection.ClientsContext.ClientList
				.Where(client => !ConnectionRestrictor.CanAccess(eventArgs.Connection, client)).ToList();
			
			if (clientsWithoutAccess.Any())
			{
				clientsWithoutAccess.ForEach(client =>
				{
					eventArgs.Connection.ClientsContext.Callbacks.OnCallback(
						eventArgs.Connection.Identifier,
						CallbackType.ConnectionAccessRevoked,
						default(Guid));

					CloseConnection(eventArgs.Connection.Identifier, client.Identifier);
				});

				// Throwing after the revocations reports the refresh as failed, using the same
				// exception as the check during opening.
				throw new OpenConnectionException(false);
			}
		}

		private object GetLockForConnection(string proxyIdentification)
		{
			// get the lock related to the air gate or hostname or serial port
			lock (_lock)
			{
				// Created and stored under _lock, so concurrent callers with the same
				// identification always get the same lock object.
				if (!_locks.TryGetValue(proxyIdentification, out var lockObject))
				{
					lockObject = new object();
					_locks.Add(proxyIdentification, lockObject);
				}
				return lockObject;
			}
		}

		public HidDeviceDescription[] GetHidDeviceDescriptions()
	    {
		    // Only HID connections contribute, one description each, in collection order.
		    return _controllerConnections
			    .OfType<HidControllerConnection>()
			    .Select(c => c.HidDeviceDescription)
			    .ToArray();
	    }
    }

}
