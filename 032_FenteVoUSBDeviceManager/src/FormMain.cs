/*
 * Shows the USB serial devices that USBDeviceManager.Instance reports in a list view, and lets the
 * user refresh the list or repair. The form subscribes to the manager's Answer, Started and
 * Stopped events on construction and removes the same handlers when it closes. Those events arrive
 * on another thread, so each handler hands its work to the UI thread through InvokeOnForm.
 * Device-list answers rebuild the view, and the Refresh and Repair buttons stay disabled from
 * Started until Stopped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenteVo.IPC;
using FenteVo.IPC.UDM;

namespace FenteVo.USBDeviceManager
{
    /// <summary>
    /// Main window: the USB serial devices the service reports, with their port conflicts and COM
    /// database state; Refresh asks for the list again, Repair sends the repair package.
    /// </summary>
    public class FormMain : Form
    {
        private USBDeviceManager usbDeviceManager;
        private USBDeviceManagerErrorSink errorSink;

        public FormMain()
        {
            InitializeComponent();

            usbDeviceManager = USBDeviceManager.Instance;
            errorSink = new USBDeviceManagerErrorSink(usbDeviceManager, this);
            usbDeviceManager.Answer += new IPCAnswerDelegate(usbDeviceManager_Answer);
            usbDeviceManager.Started += new EventHandler(usbDeviceManager_Started);
            usbDeviceManager.Stopped += new EventHandler(usbDeviceManager_Stopped);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The manager's current list is shown at once, before the refresh answer arrives;
            // ShowDeviceList accepts null and then leaves the view empty.
            ShowDeviceList(usbDeviceManager.USBDeviceList);
            usbDeviceManager.RefreshUSBDeviceList();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method. Without this, the manager would keep holding these handlers and calling
            // them.
            usbDeviceManager.Answer -= new IPCAnswerDelegate(usbDeviceManager_Answer);
            usbDeviceManager.Started -= new EventHandler(usbDeviceManager_Started);
            usbDeviceManager.Stopped -= new EventHandler(usbDeviceManager_Stopped);
            errorSink.Dispose();
            base.OnFormClosed(e);
        }

        // The manager raises its events on the client's worker thread.
        private void usbDeviceManager_Answer(object sender, IPCAnswerArgs args)
        {
            // Only device-list answers update the view; any other answer type is ignored.
            IUDMAnswerUSBDeviceList deviceList = args.Answer as IUDMAnswerUSBDeviceList;
            if (deviceList != null)
                InvokeOnForm(() => ShowDeviceList(deviceList));
        }

        private void usbDeviceManager_Started(object sender, EventArgs e)
        {
            // Disabling both buttons from Started until Stopped keeps Refresh and Repair from
            // being pressed in between.
            InvokeOnForm(() => SetButtonsEnabled(false));
        }

        private void usbDeviceManager_Stopped(object sender, EventArgs e)
        {
            InvokeOnForm(() => SetButtonsEnabled(true));
        }

        private void InvokeOnForm(MethodInvoker action)
        {
            // The call is dropped when the window has no handle yet or is disposed, because
            // BeginInvoke needs a live handle; an answer arriving then is lost. BeginInvoke queues
            // the action and returns without waiting.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(action);
        }

        private void SetButtonsEnabled(bool enabled)
        {
            buttonRefresh.Enabled = enabled;
            buttonRepair.Enabled = enabled;
        }

        private void ShowDeviceList(IUDMAnswerUSBDeviceList deviceList)
        {
            listViewDevices.BeginUpdate();
            // Clearing first makes each answer replace the whole view; BeginUpdate and EndUpdate
            // keep the list from repainting for every item.
            listViewDevices.Items.Clear();
            if (deviceList != null)
            {
                foreach (UDMUSBDevice device in deviceList.Items)
                {
                    // A device counts as in conflict when it lists at least one conflicting
                    // device.
                    bool inConflict = device.ConflictDevices.Count > 0;
                    ListViewItem item = new ListViewItem(device.COMPortName);
                    item.SubItems.Add(device.DeviceDescription);
                    item.SubItems.Add(device.DeviceInstanceID);
                    item.SubItems.Add(inConflict ? USBDeviceManagerTexts.DeviceListViewConflictERROR : USBDeviceManagerTexts.DeviceListViewConflictOK);
                    item.SubItems.Add(GetDatabaseText(device.COMPortState));
                    if (inConflict)
                    {
                        // For two conflicts, the tooltip is the title and a colon, followed by one
                        // line per device in the form "description (instance ID)".
                        item.ToolTipText = USBDeviceManagerTexts.DeviceListViewConflictToolTipTitle + ":";
                        foreach (UDMUSBDevice conflictDevice in device.ConflictDevices)
                            item.ToolTipText += Environment.NewLine + conflictDevice.DeviceDescription + " (" + conflictDevice.DeviceInstanceID + ")";
                    }
                    listViewDevices.Items.Add(item);
                }
            }
            listViewDevices.EndUpdate();
        }

        private static string GetDatabaseText(UDMCOMPortState state)
        {
            switch (state)
            {
                case UDMCOMPortState.Claimed:
                    return USBDeviceManagerTexts.DeviceListViewDatabaseOK;
                case UDMCOMPortState.Unknown:
                    return USBDeviceManagerTexts.DeviceListViewDatabaseUNKNOWN;
                // Every state other than Claimed and Unknown shows the error text.
                default:
                    return USBDeviceManagerTexts.DeviceListViewDatabaseERROR;
            }
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            usbDeviceManager.RefreshUSBDeviceList();
        }

        private void buttonRepair_Click(object sender, EventArgs e)
        {
            usbDeviceManager.RepairAll();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        private ListView listViewDevices;
        private Button buttonRefresh;
        private Button buttonRepair;
        private Button buttonClose;

        /// <summary>
        /// The columns are added in the same order in which ShowDeviceList adds sub-items: port,
        /// description, instance ID, conflict and COM database. Changing one requires changing the
        /// other.
        /// </summary>
        private void InitializeComponent()
        {
            this.listViewDevices = new ListView();
            this.buttonRefresh = new Button();
            this.buttonRepair = new Button();
            this.buttonClose = new Button();
            this.SuspendLayout();
            //
            // listViewDevices
            //
            this.listViewDevices.Name = "listViewDevices";
            this.listViewDevices.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listViewDevices.Location = new Point(12, 12);
            this.listViewDevices.Size = new Size(736, 266);
            this.listViewDevices.View = View.Details;
            this.listViewDevices.FullRowSelect = true;
            this.listViewDevices.ShowItemToolTips = true;
            this.listViewDevices.Columns.Add("Port", 70);
            this.listViewDevices.Columns.Add("Description", 200);
            this.listViewDevices.Columns.Add("Instance ID", 280);
            this.listViewDevices.Columns.Add("Conflict", 70);
            this.listViewDevices.Columns.Add("COM database", 100);
            //
            // buttonRefresh
            //
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonRefresh.Location = new Point(492, 288);
            this.buttonRefresh.Size = new Size(80, 25);
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.Click += new EventHandler(this.buttonRefresh_Click);
            //
            // buttonRepair
            //
            this.buttonRepair.Name = "buttonRepair";
            this.buttonRepair.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonRepair.Location = new Point(580, 288);
            this.buttonRepair.Size = new Size(80, 25);
            this.buttonRepair.Text = "Repair";
            this.buttonRepair.Click += new EventHandler(this.buttonRepair_Click);
            //
            // buttonClose
            //
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.Location = new Point(668, 288);
            this.buttonClose.Size = new Size(80, 25);
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            //
            // FormMain
            //
            this.ClientSize = new Size(760, 325);
            this.Controls.Add(this.listViewDevices);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.buttonRepair);
            this.Controls.Add(this.buttonClose);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "USB Device Manager";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
