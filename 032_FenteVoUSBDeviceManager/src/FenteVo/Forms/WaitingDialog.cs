using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVo.Forms
{
    /// <summary>
    /// A small modal window with a title, a detail line and a running progress bar. Its texts may
    /// be set and it may be closed from any thread.
    /// </summary>
    public class WaitingDialog : Form, IWaitingDialog
    {
        private Label labelDetail;
        private ProgressBar progressBar;

        public event EventHandler ShownWaitingDialog;

        public WaitingDialog()
        {
            labelDetail = new Label();
            labelDetail.Location = new Point(12, 12);
            labelDetail.Size = new Size(296, 20);
            labelDetail.TextAlign = ContentAlignment.MiddleCenter;

            progressBar = new ProgressBar();
            progressBar.Location = new Point(12, 40);
            progressBar.Size = new Size(296, 18);
            progressBar.Style = ProgressBarStyle.Marquee;

            ClientSize = new Size(320, 70);
            Controls.Add(labelDetail);
            Controls.Add(progressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void SetTitleText(string text)
        {
            InvokeIfRequired(() => Text = text);
        }

        public void SetDetailText(string text)
        {
            InvokeIfRequired(() => labelDetail.Text = text);
        }

        /// <summary>
        /// Shows the dialog modally on the calling thread; returns when it is closed.
        /// </summary>
        public void ShowDialogAsync(IWin32Window owner)
        {
            ShowDialog(owner);
        }

        /// <summary>
        /// Closes the dialog from any thread.
        /// </summary>
        public void CloseAsync()
        {
            InvokeIfRequired(Close);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            EventHandler handler = ShownWaitingDialog;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void InvokeIfRequired(MethodInvoker action)
        {
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
    }
}
