/*
 * Windows service host that ties together the device cache, the request executor and a named-pipe
 * IPC server. The constructor wires the server's CreateAnswerForClient event to the executor.
 * OnStart registers for USB device notifications, starts the server and refreshes the device cache
 * on a background thread. OnStop removes the notification registration and stops the server.
 * Device arrival and removal events reaching the service control handler trigger a cache refresh,
 * so the list IPC clients see follows hardware changes.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using FenteVo.WinSystem.SystemDevices;
using FenteVo.Utils;
using FenteVo.WinSystem;
using System.Threading;
using System.Diagnostics.Eventing;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Security;
using FenteVo.IPC;
using FenteVo.IPC.UDM;

namespace FenteVo.USBDeviceManagerService
{
    public class UDMService : ServiceBase
    {
        /// <summary>
        /// Kept in a field so the delegate passed to native code is not garbage collected while it
        /// is registered as the control handler.
        /// </summary>
        private Win32.ServiceControlHandlerEx myCallback;
        /// <summary>
        /// Zero means no USB notification registration is active; UnRegisterDeviceNotification
        /// checks this before unregistering.
        /// </summary>
        private IntPtr deviceEventHandle = default(IntPtr);

        private USBDeviceManager usbDeviceManager;
        private UDMRequestExecutor requestExecutor;
        private IIPCServer server;

        public UDMService()
        {
            InitializeComponent();

            usbDeviceManager = new USBDeviceManager();
            requestExecutor = new UDMRequestExecutor(usbDeviceManager);
            server = new IPCServer();
            server.PipeName = UDMServerSettings.PIPE_NAME;
            server.MaxNumClients = UDMServerSettings.MAX_NUM_CLIENTS;
            server.ReadTimeOut = UDMServerSettings.READ_TIMEOUT;
            server.WriteTimeOut = UDMServerSettings.WRITE_TIMEOUT;
            server.CreateAnswerForClient += new IPCCreateAnswerDelegate(server_CreateAnswer);
        }

        /// <summary>
        /// Called for each client request and returns the answer through args.Answer. The lock
        /// makes requests that arrive concurrently execute one at a time against the shared
        /// executor.
        /// </summary>
        private void server_CreateAnswer(object sender, IPCCreateAnswerArgs args)
        {
            IIPCAnswer answer;
            lock (this)
            {
                answer = null;
                requestExecutor.ExecuteRequest(args.Request, out answer);
                args.Answer = answer;
            }
        }

        protected override void OnStart(string[] args)
        {
            base.OnStart(args);

            // Notifications are registered before the server starts and before the initial
            // refresh, so device changes during startup also trigger refreshes.
            RegisterDeviceNotification();
            server.Start();

            // The first scan runs on its own thread, so OnStart returns without waiting for device
            // enumeration.
            DoAsyncRefreshUSBDevices();
        }

        protected override void OnStop()
        {
            base.OnStop();

            UnRegisterDeviceNotification();
            server.Stop();
        }

        private void RegisterDeviceNotification()
        {
            myCallback = new Win32.ServiceControlHandlerEx(ServiceControlHandler);
            // Installs ServiceControlHandler as the control handler for this service name, so
            // stop, shutdown and device events are routed to it.
            Win32.RegisterServiceCtrlHandlerEx(this.ServiceName, myCallback, IntPtr.Zero);

            // USB notifications are registered only when the service has a status handle;
            // otherwise deviceEventHandle stays zero.
            if (ServiceHandle != IntPtr.Zero)
            {
                deviceEventHandle = Win32.RegisterServiceForUsbEvents(ServiceHandle);
            }
        }

        private void UnRegisterDeviceNotification()
        {
            if (deviceEventHandle != IntPtr.Zero)
            {
                Win32.UnregisterServiceForUsbEvents(deviceEventHandle);
                deviceEventHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Always returns 0. Stop and shutdown both call ServiceBase.Stop. Among device events only
        /// arrival and completed removal are handled; every other event type and control is
        /// ignored.
        /// </summary>
        private int ServiceControlHandler(int control, int eventType, IntPtr eventData, IntPtr context)
        {
            // types of control
            //http://msdn.microsoft.com/en-us/library/ms683241(VS.85).aspx

            // args
            //http://msdn.microsoft.com/en-us/library/ms683241(VS.85).aspx

            switch (control)
            {
                //stop, shutdown
                case Win32.SERVICE_CONTROL_STOP:
                case Win32.SERVICE_CONTROL_SHUTDOWN:
                    this.Stop();
                    break;

                //devices
                case Win32.SERVICE_CONTROL_DEVICEEVENT:                    
                    switch (eventType)
                    {
                        case Win32.DBT_DEVICEARRIVAL:
                            this.DeviceArrived();
                            break;
                        case Win32.DBT_DEVICEREMOVECOMPLETE:
                            this.DeviceRemoved();
                            break;
                        default:
                            break;
                    }
                    break;

                default:
                    break;
            }

            return 0;
        }

        private void DeviceArrived()
        {
            usbDeviceManager.Refresh();
        }

        private void DeviceRemoved()
        {
            usbDeviceManager.Refresh();
        }

        private void DoAsyncRefreshUSBDevices()
        {
            Thread newThread = new Thread(delegate()
            {
                // Refresh takes the manager's lock, so this startup scan never runs
                // RefreshUSBDeviceList at the same time as a request-driven or event-driven
                // refresh.
                usbDeviceManager.Refresh();
            });
            newThread.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        #endregion
    }
}
