using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace FenteVo.Communication.Core
{
    /// <summary>
    /// Class for managing discovering Udp devices.
    /// </summary>
    public class UdpDiscoveryManager
    {
        /// <summary>
        /// Port the discovery request is broadcast to.
        /// </summary>
        private const int BroadcastPort = 2413;

        /// <summary>
        /// List with udp clients.
        /// </summary>
        private readonly List<UdpClient> _udpClients = new List<UdpClient>();

        /// <summary>
        /// Occurs when a device is discovered.
        /// </summary>
        public event DeviceDiscoveredEventHandler DeviceDiscovered;

        /// <summary>
        /// Creates the discovery message.
        /// </summary>
        /// <returns></returns>
        private static byte[] CreateDiscoveryMessage()
        {
            EthernetMessage message = new EthernetMessage(
                parameters: new Message.Parameters()
                {
                    MessageType = Message.Type.ClientToServer,
                    MessageOperation = Message.Operation.SendMe,
                    CommunicationObject = Controller.Common.CommunicationObject.Discovery
                });
            return message.Save();
        }

        /// <summary>
        /// Sends the discovery request via local adress.
        /// </summary>
        /// <param name="localAddress">The local address.</param>
        /// <param name="remoteAddress">The remote address.</param>
        private void SendDiscoveryRequest(IPAddress localAddress, IPAddress remoteAddress)
        {
            // Binding to the specific local address with port 0 sends each broadcast out of its
            // own interface, and replies arrive on the same socket.
            UdpClient udpClient = new UdpClient(new IPEndPoint(localAddress, 0))
            {
                EnableBroadcast = true
            };
            _udpClients.Add(udpClient);

            // listening...
            new Thread(ListeningThread).Start(udpClient);

            // sending...
            byte[] bytes = CreateDiscoveryMessage();
            udpClient.Send(bytes, bytes.Length, new IPEndPoint(remoteAddress, BroadcastPort));
        }

        private static List<UnicastIPAddressInformation> GetLocalIpAddresses()
        {
            var ipAddresses = new List<UnicastIPAddressInformation>();

            // Only interfaces that are up and only non-loopback IPv4 addresses are used, since the
            // broadcast computation needs an IPv4 mask.
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            var operationalNetworkInterfaces = networkInterfaces.Where(
                nic => nic.OperationalStatus == OperationalStatus.Up);
            var prop = operationalNetworkInterfaces.Select(
                nic => nic.GetIPProperties());
            foreach (var interfaceProperties in prop)
            {
                // v4 local address that is not a loopback address
                ipAddresses.AddRange(interfaceProperties.UnicastAddresses.Where(
                    unicast => unicast.Address.AddressFamily == AddressFamily.InterNetwork &&
                     !IPAddress.IsLoopback(unicast.Address)));
            }

            return ipAddresses;
        }

        /// <summary>
        /// Sends the discovery request.
        /// </summary>
        public void SendDiscoveryRequest()
        {
            foreach (UnicastIPAddressInformation information in GetLocalIpAddresses())
            {
                IPAddress localAddress = information.Address;
                IPAddress broadcastAddress = information.IPv4Mask;
                IPAddress remoteAddress = new IPAddress(
                    localAddress.GetAddressBytes().Zip(broadcastAddress.GetAddressBytes(),
                    (a, m) => (byte)(a | ~m)).ToArray());
                SendDiscoveryRequest(localAddress, remoteAddress);
            }
        }

        /// <summary>
        /// Stops the listening.
        /// </summary>
        public void StopListening()
        {
            foreach (UdpClient client in _udpClients)
            {
                client.Close();
            }

            _udpClients.Clear();
        }

        /// <summary>
        /// Listenings the thread.
        /// </summary>
        /// <param name="udpClient">The udp client.</param>
        private void ListeningThread(object udpClient)
        {
            // Runs until the socket is closed by StopListening, where Receive throws and the outer
            // catch ends the thread.
            while (true)
            {
                IPEndPoint endPoint = null;
                try
                {
                    var receivedBytes = ((UdpClient)udpClient).Receive(ref endPoint);
                    if (receivedBytes.Length == 0)
                    {
                        break;
                    }

                    // A reply that cannot be parsed is dropped without stopping the listener, so
                    // one bad packet does not end discovery on that interface.
                    try
                    {
                        var message = EthernetMessage.Load(receivedBytes);

                        // Empty payloads are skipped rather than treated as devices.
                        if (message.Data.Length != 0)
                        {
                            var device = new DiscoveryDevice();
                            device.Load(new System.IO.MemoryStream(message.Data), message.Data.Length);
                            OnDeviceDiscovered(new DeviceDiscoveredEventArgs
                            {
                                Device = device,
                                EndPoint = endPoint
                            });
                        }
                    }
                    catch
                    {
                        // ignored
                        // received message that is not a device they accept
                    }
                }
                catch
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:DeviceDiscovered" /> event.
        /// </summary>
        /// <param name="e">The <see cref="DeviceDiscoveredEventArgs"/> instance containing the event data.</param>
        protected virtual void OnDeviceDiscovered(DeviceDiscoveredEventArgs e)
        {
            // Copying the handler first guards against it being removed between the null check and
            // the call.
            var handler = DeviceDiscovered;
            // Raised on the listener threads, so handlers must be thread-safe.
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Discoveries the ethernet devices.
        /// </summary>
        /// <returns></returns>
        public static List<DiscoveryDevice> DiscoveryEthernetDevices(int discoveryTimeout)
        {
            List<DiscoveryDevice> discoveredDevices = new List<DiscoveryDevice>();
            UdpDiscoveryManager discoveryManager = new UdpDiscoveryManager();
            object deviceListLocker = new object();
            // Several listener threads can report at once, hence the lock around the shared list.
            discoveryManager.DeviceDiscovered += (sender, eventArgs) =>
            {
                lock (deviceListLocker)
                {
                    discoveredDevices.Add(eventArgs.Device);
                }
            };
            try
            {
                discoveryManager.SendDiscoveryRequest();
                // Discovery is purely time-bounded; devices answering after the timeout are lost. The
                // result contains duplicates if a device answers on several interfaces.
                Thread.Sleep(discoveryTimeout);
            }
            finally
            {
                discoveryManager.StopListening();
            }
            return discoveredDevices;
        }
    }

    /// <summary>
    /// Class with device discovered event arguments.
    /// </summary>
    public class DeviceDiscoveredEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public DiscoveryDevice Device { get; set; }

        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        public IPEndPoint EndPoint { get; set; }
    }
}
