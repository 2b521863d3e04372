using System.ComponentModel;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Controls.Components
{
    /// <summary>
    /// ComboBox that, with NoScrollUpDown, keeps its selection on the mouse wheel while closed and
    /// hands the wheel on through MouseWheelOnNoScrollUpDown.
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        [DefaultValue(false)]
        public bool NoScrollUpDown { get; set; }

        public event MouseEventHandler MouseWheelOnNoScrollUpDown;

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!NoScrollUpDown || DroppedDown)
            {
                base.OnMouseWheel(e);
                return;
            }
            ((HandledMouseEventArgs)e).Handled = true;
            if (MouseWheelOnNoScrollUpDown != null)
            {
                MouseWheelOnNoScrollUpDown(this, e);
            }
        }
    }
}
