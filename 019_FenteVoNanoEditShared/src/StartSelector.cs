/*
 * Shows the start view: a logo, three large buttons, and a line naming the selected controller.
 * Each button raises its own event with this control as the sender, leaving the action to the
 * subscriber. Devices hooks SelectedDeviceChanged, so that UpdateSelectedDevice enables Download
 * only for a selected controller outside DFU mode and rewrites the device line. UpdateTexts sets
 * the button captions from the codes in their Names and stores the texts. The device line stays
 * blank until UpdateTexts has run once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Shared.Properties;
using FenteVo.NanoEdit.UsbDevices;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// First view of the window: open a file, read the configuration of the selected controller,
    /// or go to the firmware update; under the buttons the selected controller.
    /// </summary>
    public class StartSelector : UserControl, IExternalTextsControl
    {
        /// <summary>
        /// Height stays 0, hiding the logo, until an image is set through Logo.
        /// </summary>
        private readonly PictureBox _logo = new PictureBox();
        private readonly Button _openButton = new Button();
        private readonly Button _downloadButton = new Button();
        private readonly Button _firmwareUpdateButton = new Button();
        private readonly Label _deviceLabel = new Label();
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();
        /// <summary>
        /// Null until UpdateTexts; until then UpdateSelectedDevice only sets the Download button's
        /// state.
        /// </summary>
        private UserTextsXml _userTexts;
        private IUSBDevices _devices;

        /// <summary>
        /// Raised with this control as the sender, not the button that was clicked.
        /// </summary>
        public event EventHandler OpenClick;
        public event EventHandler DownloadClick;
        public event EventHandler FirmwareUpdateClick;

        public StartSelector()
        {
            BackColor = Color.White;
            _logo.Dock = DockStyle.Top;
            _logo.SizeMode = PictureBoxSizeMode.CenterImage;
            _logo.Height = 0;

            // Each button's Name is its user-text code, which UpdateTexts reads back.
            InitButton(_openButton, "netStartOpen", Resources.Open48, (sender, e) => OpenClick?.Invoke(this, e));
            InitButton(_downloadButton, "netStartDownload", Resources.ReadConfiguration48, (sender, e) => DownloadClick?.Invoke(this, e));
            InitButton(_firmwareUpdateButton, "netStartFirmwareUpdate", Resources.FirmwareUpdate48, (sender, e) => FirmwareUpdateClick?.Invoke(this, e));
            _buttons.Dock = DockStyle.Top;
            _buttons.AutoSize = true;
            _buttons.Padding = new Padding(20);
            _buttons.Controls.AddRange(new Control[] { _openButton, _downloadButton, _firmwareUpdateButton });

            _deviceLabel.Dock = DockStyle.Top;
            _deviceLabel.Padding = new Padding(24, 0, 0, 0);
            _deviceLabel.AutoSize = false;
            _deviceLabel.Height = 30;

            // All three are docked to the top, and the last added is placed first: the logo at the
            // top, then the buttons, then the device line.
            Controls.Add(_deviceLabel);
            Controls.Add(_buttons);
            Controls.Add(_logo);
        }

        private static void InitButton(Button button, string code, Image image, EventHandler click)
        {
            button.Name = code;
            button.Image = image;
            button.ImageAlign = ContentAlignment.TopCenter;
            button.TextAlign = ContentAlignment.BottomCenter;
            button.Size = new Size(180, 110);
            button.Margin = new Padding(10);
            button.Click += click;
        }

        /// <summary>
        /// The connected controllers; Download needs a selected one that is not in DFU mode.
        /// </summary>
        public IUSBDevices Devices
        {
            get { return _devices; }
            set
            {
                // Detaches from the previous collection, so its selection changes no longer update
                // this view; null is accepted.
                if (_devices != null)
                {
                    _devices.SelectedDeviceChanged -= devices_SelectedDeviceChanged;
                }
                _devices = value;
                if (_devices != null)
                {
                    _devices.SelectedDeviceChanged += devices_SelectedDeviceChanged;
                }
                // Refreshes at once, so the view matches the new collection without waiting for a
                // change event.
                UpdateSelectedDevice();
            }
        }

        /// <summary>
        /// Without side lines the buttons stand flat, with no border.
        /// </summary>
        public bool DisableSideLines
        {
            // Reads only the Open button; the setter sets all three alike.
            get { return _openButton.FlatStyle == FlatStyle.Flat; }
            set
            {
                // Every control in the panel is cast to Button, so the panel must hold only
                // buttons.
                foreach (Button button in _buttons.Controls)
                {
                    button.FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard;
                }
            }
        }

        public Image Logo
        {
            get { return _logo.Image; }
            set
            {
                _logo.Image = value;
                // The image height plus 20 pixels of room; a null image collapses the logo to 0.
                _logo.Height = value == null ? 0 : value.Height + 20;
            }
        }

        private void devices_SelectedDeviceChanged(object sender, USBDeviceArgs args)
        {
            UpdateSelectedDevice();
        }

        public void UpdateSelectedDevice()
        {
            USBDevice device = Devices == null ? null : Devices.SelectedDevice;
            // Example: a selected controller in DFU mode disables Download, and the line shows
            // "DFU" in place of the COM port.
            _downloadButton.Enabled = device != null && !device.DFU;
            if (_userTexts != null)
            {
                // The controller text gets the serial number as its first argument and "DFU" or
                // "COM" plus the port as its second, for example "COM3" for port 3.
                _deviceLabel.Text = device == null
                    ? _userTexts.GetText("netStartNoController")
                    : String.Format(_userTexts.GetText("netStartController"), device.SerialNumber, device.DFU ? "DFU" : "COM" + device.COMPort);
            }
        }

        public void UpdateTexts(UserTextsXml userTexts)
        {
            // Kept so that later device changes can rewrite the line in the same language.
            _userTexts = userTexts;
            foreach (Button button in _buttons.Controls)
            {
                button.Text = userTexts.GetText(button.Name);
            }
            UpdateSelectedDevice();
        }
    }
}
