using System.ComponentModel;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Controls.Components
{
    /// <summary>
    /// NumericUpDown that, with NoScrollUpDown, leaves its value alone on the mouse wheel and
    /// hands the wheel on through MouseWheelOnNoScrollUpDown, so a scrolled list of editors
    /// scrolls instead of changing the value under the pointer.
    /// </summary>
    public class NumericUpDownEx : NumericUpDown
    {
        [DefaultValue(false)]
        public bool NoScrollUpDown { get; set; }

        public event MouseEventHandler MouseWheelOnNoScrollUpDown;

        /// <summary>
        /// Mono's Text setter, unlike .NET's, leaves ChangingText set when the text stays the same
        /// (a value or decimal places set again), so the first key typed was not taken as an edit
        /// and was lost when the field was left.
        /// </summary>
        protected override void UpdateEditText()
        {
            base.UpdateEditText();
            ChangingText = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!NoScrollUpDown)
            {
                base.OnMouseWheel(e);
            }
            else if (MouseWheelOnNoScrollUpDown != null)
            {
                MouseWheelOnNoScrollUpDown(this, e);
            }
        }
    }
}
