using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.UsbDevices
{
    /// <summary>
    /// The connected controllers: one icon per supported USB device, in serial mode (with its COM
    /// port) or in DFU mode. The list follows the bus once a second; a double click or Enter on a
    /// device raises DeviceDoubleClick.
    /// </summary>
    public class USBDevices : UserControl, IUSBDevices
    {
        /// <summary>
        /// Device interface classes watched: serial ports, and USB devices for the DFU mode.
        /// </summary>
        private static readonly Guid[] DeviceClasses =
        {
            new Guid("86e0d1e0-8089-11d0-9ce4-08003e301f73"),
            new Guid("a5dcbf10-6530-11d2-901f-00c04fb951ed"),
        };

        private readonly SupportedUSBDeviceList _supportedDevices = new SupportedUSBDeviceList();
        private readonly USBDeviceList _devices;
        private readonly ListView _listView = new ListView();
        private readonly ImageList _images = new ImageList();
        private readonly Timer _timer = new Timer();
        private USBDevice _selectedDevice;

        public event USBDeviceDelegate DeviceConnected;
        public event USBDeviceDelegate DeviceRemoved;
        public event USBDeviceDelegate SelectedDeviceChanged;
        public event USBDeviceDelegate DeviceDoubleClick;

        public USBDevices()
        {
            _devices = new USBDeviceList(DeviceClasses, _supportedDevices);
            _devices.DeviceConnected += (sender, args) => { RefreshItems(); DeviceConnected?.Invoke(this, args); };
            _devices.DeviceRemoved += devices_DeviceRemoved;

            _listView.Dock = DockStyle.Fill;
            _listView.MultiSelect = false;
            _listView.HideSelection = false;
            _listView.LargeImageList = _images;
            _listView.View = View.LargeIcon;
            _listView.SelectedIndexChanged += listView_SelectedIndexChanged;
            _listView.ItemActivate += listView_ItemActivate;
            Controls.Add(_listView);
            IconSize = new Size(32, 32);

            _timer.Interval = 1000;
            _timer.Tick += (sender, e) => UpdateDevices();
        }

        public List<USBDevice> Devices { get { return _devices; } }

        public USBDevice SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                _selectedDevice = value;
                foreach (ListViewItem item in _listView.Items)
                {
                    item.Selected = item.Tag == value;
                }
                SelectedDeviceChanged?.Invoke(this, new USBDeviceArgs(value));
            }
        }

        public Size IconSize
        {
            get { return _images.ImageSize; }
            set { _images.ImageSize = value; LoadIcons(); }
        }

        public string IconsDir { get; set; }

        public override ContextMenuStrip ContextMenuStrip
        {
            get { return _listView.ContextMenuStrip; }
            set { _listView.ContextMenuStrip = value; }
        }

        /// <summary>
        /// Reads the supported devices and lists those connected now; the list then follows the bus.
        /// </summary>
        public void LoadSupportedDevicesFromXML(string FileName)
        {
            _supportedDevices.LoadFromXML(FileName);
            LoadIcons();
            UpdateDevices();
            _timer.Start();
        }

        /// <summary>
        /// Icons of a device in serial and in DFU mode: USBDevice.png and USBDeviceDFU.png in
        /// IconsDir where they exist, blank otherwise.
        /// </summary>
        private void LoadIcons()
        {
            _images.Images.Clear();
            foreach (string name in new[] { "USBDevice.png", "USBDeviceDFU.png" })
            {
                string file = IconsDir == null ? null : Path.Combine(IconsDir, name);
                _images.Images.Add(file != null && File.Exists(file) ? Image.FromFile(file) : new Bitmap(IconSize.Width, IconSize.Height));
            }
        }

        private void UpdateDevices()
        {
            _devices.UpdateDeviceList();
        }

        private void RefreshItems()
        {
            _listView.BeginUpdate();
            _listView.Items.Clear();
            foreach (USBDevice device in _devices)
            {
                string text = device.DFU ? "DFU" : (device.COMPort >= 0 ? "COM" + device.COMPort : "USB");
                ListViewItem item = new ListViewItem(text + " (" + device.SerialNumber + ")", device.DFU ? 1 : 0);
                item.Tag = device;
                item.Selected = device == _selectedDevice;
                _listView.Items.Add(item);
            }
            _listView.EndUpdate();
        }

        private void devices_DeviceRemoved(object sender, USBDeviceArgs args)
        {
            RefreshItems();
            if (args.Device == _selectedDevice)
            {
                SelectedDevice = null;
            }
            DeviceRemoved?.Invoke(this, args);
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_listView.SelectedItems.Count > 0 && _listView.SelectedItems[0].Tag != _selectedDevice)
            {
                _selectedDevice = (USBDevice)_listView.SelectedItems[0].Tag;
                SelectedDeviceChanged?.Invoke(this, new USBDeviceArgs(_selectedDevice));
            }
        }

        private void listView_ItemActivate(object sender, EventArgs e)
        {
            if (_listView.SelectedItems.Count > 0)
            {
                DeviceDoubleClick?.Invoke(this, new USBDeviceArgs((USBDevice)_listView.SelectedItems[0].Tag));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
