/*
 * Makes Enter start editing the current cell, and while a cell is being edited, commit that edit
 * instead of using the grid's default Enter handling.
 */
using System.Windows.Forms;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    /// <summary>
    /// DataGridView which allows column editing using the Enter key rather 
    /// than a single mouse click on a cell.
    /// </summary>
    public class DataGridViewEnterKeyEdit : System.Windows.Forms.DataGridView
    {
        #region << Protected Overrided Methods >>

        /// <summary>
        /// The key press is suppressed so Enter does not also produce a character; the base handler
        /// still runs afterwards.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;

                if (this.CurrentCell != null)
                {
                    this.BeginEdit(true);
                }
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Enter during editing ends the edit and is reported as handled; every other case falls
        /// through to the standard dialog-key processing.
        /// </summary>
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                DataGridViewCell dgvc = this.CurrentCell;

                if (dgvc != null && dgvc.IsInEditMode)
                {
                    this.EndEdit();
                    return true;
                }
                else
                {
                    return base.ProcessDialogKey(keyData);
                }
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }

        #endregion << Protected Overrided Methods >>
    }
}
