using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using FenteVo.Cooperation;

namespace FenteVo.NanoEdit.Controls.AboutDialogs
{
    /// <summary>
    /// About box of a program: product name, description, version, copyright, company and web
    /// link, one line each, and an OK button. The texts are set by the owner; the attributes of the
    /// given assembly are at hand for them in assemblyAttributes.
    /// </summary>
    public class AboutDialog : Form
    {
        /// <summary>
        /// Null when the dialog was built with a null assembly, so derived code that reads it must
        /// allow for that.
        /// </summary>
        protected AssemblyInfoAttributesAccessor assemblyAttributes;

        private readonly Label labelProductName = new Label();
        private readonly Label labelProductDescription = new Label();
        private readonly Label labelVersion = new Label();
        private readonly Label labelCopyRight = new Label();
        private readonly Label labelCompanyName = new Label();
        private readonly LinkLabel linkFenteVo = new LinkLabel();
        private readonly Button buttonOk = new Button();

        public AboutDialog(Assembly assembly)
        {
            if (assembly != null)
            {
                assemblyAttributes = new AssemblyInfoAttributesAccessor(assembly);
            }

            // WrapContents false keeps every line in one column; with wrapping, labels that do not
            // fit the height would move into a second column.
            FlowLayoutPanel lines = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(12), WrapContents = false };
            foreach (Label label in new Label[] { labelProductName, labelProductDescription, labelVersion, labelCopyRight, labelCompanyName, linkFenteVo })
            {
                label.AutoSize = true;
                label.Margin = new Padding(3, 3, 3, 6);
                lines.Controls.Add(label);
            }
            // The bold font is derived from the form's font at construction time and set
            // explicitly on the label, so a later change of the form's Font does not reach the
            // product name.
            labelProductName.Font = new Font(Font, FontStyle.Bold);
            linkFenteVo.LinkClicked += linkFenteVo_LinkClicked;

            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Dock = DockStyle.Bottom;
            buttonOk.Text = "OK";

            // The Fill panel is added before the bottom-docked button, so docking places the
            // button first and the panel takes only the space above it; with the order reversed
            // the panel would lie under the button.
            Controls.Add(lines);
            Controls.Add(buttonOk);
            // The one button serves both Enter and Esc, and its DialogResult closes a modal
            // ShowDialog with OK either way.
            AcceptButton = buttonOk;
            CancelButton = buttonOk;
            ClientSize = new Size(420, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void linkFenteVo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start("http://" + linkFenteVo.Text);
            }
            catch
            {
                // No browser here: the link stays only a text.
            }
        }

        /// <summary>
        /// TextAbout is the window caption; the other properties each address one control in the
        /// layout.
        /// </summary>
        public string TextAbout { get { return Text; } set { Text = value; } }
        public string TextProductName { get { return labelProductName.Text; } set { labelProductName.Text = value; } }
        public string TextProductDescription { get { return labelProductDescription.Text; } set { labelProductDescription.Text = value; } }
        public string TextVersion { get { return labelVersion.Text; } set { labelVersion.Text = value; } }
        public string TextCopyRight { get { return labelCopyRight.Text; } set { labelCopyRight.Text = value; } }
        public string TextCompanyName { get { return labelCompanyName.Text; } set { labelCompanyName.Text = value; } }
        public string TextFenteVoLink { get { return linkFenteVo.Text; } set { linkFenteVo.Text = value; } }
        public string TextOkButton { get { return buttonOk.Text; } set { buttonOk.Text = value; } }
    }
}
