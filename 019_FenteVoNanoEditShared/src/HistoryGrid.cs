/*
 * Shows the archive's alarm history as a read-only grid with whole-row selection, bound to the
 * History list through a BindingSource. The constructor creates six text columns bound by property
 * name, and their names are "historyGrid" plus that property. UpdateTexts uses these column names
 * as keys for the header texts.
 */
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// The alarm history of the archive, one row a record: number, time stamp, reason, type, and
    /// whether it is active and confirmed.
    /// </summary>
    public class HistoryGrid : DataGridView, IArchiveControl
    {
        private InteliNanoArchive _archive;

        public HistoryGrid()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            // Only the six columns below are shown, not ones generated from History's properties.
            AutoGenerateColumns = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            ReadOnly = true;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            foreach (string property in new[] { "IndexAsString", "TimeStampAsString", "ReasonAsString", "TypeAsString", "ActiveAsString", "NotConfirmedAsString" })
            {
                DataGridViewColumn column = new DataGridViewTextBoxColumn();
                column.DataPropertyName = property;
                // The name is also the user-text key for the header in UpdateTexts.
                column.Name = "historyGrid" + property;
                Columns.Add(column);
            }
        }

        public InteliNanoArchive Archive
        {
            get { return _archive; }
            set
            {
                _archive = value;
                // A null archive unbinds the grid and leaves it empty.
                DataSource = value == null ? null : new BindingSource { DataSource = value.History };
            }
        }

        public void UpdateTexts(UserTextsXml userTexts)
        {
            foreach (DataGridViewColumn column in Columns)
            {
                column.HeaderText = userTexts.GetText(column.Name);
            }
        }
    }
}
