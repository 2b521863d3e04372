/*
 * Process-wide single instance that talks to the device manager server through an IPC client
 * configured with a pipe name and timeouts. It relays the client's lifecycle, answer and error
 * events to its own subscribers and caches the most recent device list answer. That cached list
 * drives the FenteVo error checks and the removal request built by UDMRequestBuilder.
 * RefreshUSBDeviceList sends one list request, while RepairAll picks a multi-step package
 * depending on whether any FenteVo device is in conflict.
 */
using System;
using FenteVo.IPC;
using FenteVo.IPC.UDM;

namespace FenteVo.USBDeviceManager
{
    public sealed class USBDeviceManager
    {
        private IIPCClient udmClient;
        private UDMRequestBuilder requestBuilder;

        /// <summary>
        /// Created once by the static initializer; with a private constructor, Instance is the only
        /// way to reach it.
        /// </summary>
        private static readonly USBDeviceManager instance = new USBDeviceManager();

        private USBDeviceManager()
        {
            // Client settings and event hooks are set up here, before any package can go out
            // through SendPackageToServer.
            udmClient = new IPCClient();
            udmClient.PipeName = USBDeviceManagerSettings.PIPE_NAME;
            udmClient.ConnectionTimeOut = USBDeviceManagerSettings.CONNECTION_TIMEOUT;
            udmClient.ReadTimeOut = USBDeviceManagerSettings.READ_TIMEOUT;
            udmClient.WriteTimeOut = USBDeviceManagerSettings.WRITE_TIMEOUT;
            udmClient.Answer += new IPCAnswerDelegate(udmClient_ReceivedAnswer);
            udmClient.Error += new IPCErrorDelegate(udmClient_ReceivedError);
            udmClient.Connected += new EventHandler(udmClient_Connected);
            udmClient.RequestSent += new IPCStateDelegate(udmClient_RequestSent);
            udmClient.Started += new EventHandler(udmClient_Started);
            udmClient.Stopped += new EventHandler(udmClient_Stopped);
            // The builder keeps a reference back to this instance so removal requests can read the
            // current USBDeviceList.
            requestBuilder = new UDMRequestBuilder(this);
        }

        public static USBDeviceManager Instance
        {
            get { return instance; }
        }

        public event IPCAnswerDelegate Answer;

        public event IPCErrorDelegate Error;

        public event EventHandler Stopped;

        public event EventHandler Started;

        public event EventHandler Connected;

        public event EventHandler RequestSent;

        private void udmClient_Stopped(object sender, EventArgs args)
        {
            OnStopped();
        }

        private void udmClient_Started(object sender, EventArgs args)
        {
            OnStarted();
        }

        private void udmClient_RequestSent(object sender, IPCStateArgs args)
        {
            OnRequestSent();
        }

        private void udmClient_Connected(object sender, EventArgs args)
        {
            OnConnected();
        }

        private void udmClient_ReceivedError(object sender, IPCErrorArgs args)
        {
            OnError(args);
        }

        private void udmClient_ReceivedAnswer(object sender, IPCAnswerArgs args)
        {
            // The cache is updated before Answer subscribers run, so a handler that calls
            // IsAnyFenteVoDeviceInError already sees the new list.
            ProcessAnswerFromServer(sender, args.Answer);

            // Copying the delegate to a local before the null check keeps an unsubscribe on
            // another thread from causing a null call between check and invoke; the On* methods
            // below use the same pattern.
            IPCAnswerDelegate answerWrapper = Answer;
            if (answerWrapper != null)
            {
                answerWrapper(this, args);
            }
        }

        private delegate void ProcessAnswerFromServerDelegate(IIPCAnswer serverAnswer);

        /// <summary>
        /// Only device list answers change the cache; other answer types reach Answer subscribers
        /// without touching it.
        /// </summary>
        private void ProcessAnswerFromServer(object sender, IIPCAnswer serverAnswer)
        {
            // Is answer to request for USB device list?
            if (serverAnswer is IUDMAnswerUSBDeviceList)
            {
                USBDeviceList = (IUDMAnswerUSBDeviceList)serverAnswer;
            }
        }

        private void OnConnected()
        {
            EventHandler connectedWrapper = Connected;
            if (connectedWrapper != null)
            {
                connectedWrapper(this, new EventArgs());
            }
        }

        private void OnRequestSent()
        {
            EventHandler requestSentWrapper = RequestSent;
            if (requestSentWrapper != null)
            {
                requestSentWrapper(this, new EventArgs());
            }
        }

        private void OnStarted()
        {
            EventHandler startedWrapper = Started;
            if (startedWrapper != null)
            {
                startedWrapper(this, new EventArgs());
            }
        }

        private void OnStopped()
        {
            EventHandler stoppedWrapper = Stopped;
            if (stoppedWrapper != null)
            {
                stoppedWrapper(this, new EventArgs());
            }
        }

        private void OnError(IPCErrorArgs args)
        {
            IPCErrorDelegate errorWrapper = Error;
            if (errorWrapper != null)
            {
                errorWrapper(this, args);
            }
        }

        private void SendPackageToServer(IIPCPackage package)
        {
            udmClient.SendPackageToServer(package);
        }

        /// <summary>
        /// Returns false when no list has arrived yet or after Reset; otherwise true as soon as one
        /// FenteVo device has its COM port claimed by another.
        /// </summary>
        public bool IsAnyFenteVoDeviceInDatabaseError()
        {
            if (USBDeviceList != null)
            {
                // check if there is any device whose COM port is claimed by another
                foreach (UDMUSBDevice device in USBDeviceList.Items)
                {
                    if (IsFenteVoDevice(device))
                    {
                        if (device.COMPortState == UDMCOMPortState.ClaimedByAnother)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as the database check, but flags a FenteVo device that lists at least one
        /// conflict device.
        /// </summary>
        public bool IsAnyFenteVoDeviceInConflict()
        {
            if (USBDeviceList != null)
            {
                // check if there is any device with conflict
                foreach (UDMUSBDevice device in USBDeviceList.Items)
                {
                    if (IsFenteVoDevice(device))
                    {
                        if (device.ConflictDevices.Count > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public bool IsAnyFenteVoDeviceInError()
        {
            // Conflict is checked first; the database check runs only when no conflict is found.
            return IsAnyFenteVoDeviceInConflict() || IsAnyFenteVoDeviceInDatabaseError();
        }

        /// <summary>
        /// Written only by answer processing and Reset; null means no list is known.
        /// </summary>
        public IUDMAnswerUSBDeviceList USBDeviceList { get; private set; }

        public void Reset()
        {
            USBDeviceList = null;
        }

        public void RepairAll()
        {
            IIPCPackage package = null;
            // Example: if one FenteVo device lists a conflict, the full repair package (remove,
            // claim, scan, list) is sent; with no conflicts UDMPackageRepairCOMDatabase is sent
            // instead. The choice rests on the cached list, so it reflects the last list answer
            // received.
            if (IsAnyFenteVoDeviceInConflict())
            {
                package = new UDMPackageRepairAll(this);
            }
            else
            {
                package = new UDMPackageRepairCOMDatabase(this);
            }
            SendPackageToServer(package);
        }

        public void RefreshUSBDeviceList()
        {
            IIPCRequest request = requestBuilder.CreateRequestForUSBDeviceList();
            IIPCPackage package = new UDMPackageSingleRequest(this, request);
            SendPackageToServer(package);
        }

        public bool IsFenteVoDevice(UDMUSBDevice device)
        {
            string globalVendorID = "vid_1cc9";

            // The instance ID is lowercased first, so the vendor match ignores case.
            if (device.DeviceInstanceID.ToLower().Contains(globalVendorID))
            {
                return true;
            }

            return false;
        }
    }
}
