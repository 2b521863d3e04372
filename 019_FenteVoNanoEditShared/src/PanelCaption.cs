using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Caption line above a panel: the user text of Code, on the colour that the setting
    /// panelCaptionBackColor names.
    /// </summary>
    public class PanelCaption : UserControl, IExternalTextsControl
    {
        private readonly Label _label = new Label();

        public PanelCaption()
        {
            _label.Dock = DockStyle.Fill;
            _label.TextAlign = ContentAlignment.MiddleLeft;
            _label.Font = new Font(Font, FontStyle.Bold);
            _label.BackColor = Color.FromName(SettingsXml.GetInstance().GetValueByNameAsString(ItemNameDefinition.PanelCaptionBackColor));
            Controls.Add(_label);
        }

        /// <summary>
        /// Code of the caption's user text.
        /// </summary>
        [DefaultValue("")]
        public string Code { get; set; } = string.Empty;

        public void UpdateTexts(UserTextsXml userTexts)
        {
            _label.Text = userTexts.GetText(Code);
        }
    }
}
