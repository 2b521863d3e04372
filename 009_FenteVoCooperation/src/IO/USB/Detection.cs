using System;
using System.Management;
namespace FenteVo.Cooperation.IO.USB
{
    /// <summary>
    /// Watches for USB devices being inserted or removed.
    /// </summary>
    public class Detection
    {
        /// <summary>
        /// Both watchers are kept for the object's lifetime; only a started watcher delivers
        /// events.
        /// </summary>
        private ManagementEventWatcher _insertionWatcher;
        private ManagementEventWatcher _removalWatcher;

        /// <summary>
        /// Constructs a new instance of USB watcher with a given interval.
        /// </summary>
        /// <param name="interval">Interval for device detection. Default interval timeout is <see cref="TimeSpan.FromSeconds(1d)"/>.</param>
        public Detection(TimeSpan interval) {
            _insertionWatcher = CreateWatcher("__InstanceCreationEvent", interval, (sender, args) => OnDeviceInserted());
            _removalWatcher = CreateWatcher("__InstanceDeletionEvent", interval, (sender, args) => OnDeviceRemoved());
        }

        /// <summary>
        /// Constructs a new instance of USB watcher with default interval <see cref="TimeSpan.FromSeconds(1d)"/>.
        /// </summary>
        public Detection() : this(TimeSpan.FromSeconds(1)) { }
       
        private ManagementEventWatcher CreateWatcher(string className, TimeSpan interval, EventArrivedEventHandler handler) {
            ManagementScope scope = new ManagementScope(@"root\CIMV2") {
                Options = { EnablePrivileges = true }
            };

            ManagementEventWatcher watcher = null;

            try {
                // WITHIN makes WMI poll at this interval, so a shorter interval gives faster
                // detection and more load. Only instances of Win32_USBControllerDevice raise
                // events.
                WqlEventQuery query = new WqlEventQuery() {
                    EventClassName = className,
                    WithinInterval = interval,
                    Condition = @"TargetInstance ISA 'Win32_USBControllerDevice'"
                };

                watcher = new ManagementEventWatcher(scope, query);
                watcher.EventArrived += handler;
                watcher.Start();
            } catch (Exception) {
                // A failure is not rethrown: the watcher is stopped and still returned, or null is
                // returned if it was never created. Either way no events arrive.
                if (watcher != null) {
                    watcher.Stop();
                }
            }

            return watcher;
        }

        /// <summary>
        /// Both events are raised on the WMI watcher's thread, not on the thread that created this
        /// object.
        /// </summary>
        public event EventHandler DeviceInserted;
        public event EventHandler DeviceRemoved;


        protected virtual void OnDeviceInserted() {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            EventHandler handler = DeviceInserted;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnDeviceRemoved() {
            EventHandler handler = DeviceRemoved;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }
    }


}
