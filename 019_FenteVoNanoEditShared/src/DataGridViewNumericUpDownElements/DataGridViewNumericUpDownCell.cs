/*
 * Provides a DataGridView cell and column for decimal numbers. The cell shows its value with
 * DecimalPlaces fixed places. When text is committed, the cell parses it, snaps it to a multiple
 * of Increment, clamps it to Minimum..Maximum and rounds it. The column keeps its settings in its
 * CellTemplate and, when they change, copies them into the cells already in its grid and repaints.
 * Clone carries the settings along because the grid makes new cells by cloning the template.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Shared.DataGridViewNumericUpDownElements
{
    /// <summary>
    /// Grid cell holding a decimal number between Minimum and Maximum with DecimalPlaces places; an
    /// entered number is rounded to a step of Increment and brought into the range.
    /// </summary>
    public class DataGridViewNumericUpDownCell : DataGridViewTextBoxCell
    {
        public DataGridViewNumericUpDownCell()
        {
            // Defaults: Increment 1, Minimum 0, Maximum 100, DecimalPlaces 0.
            Increment = 1;
            Maximum = 100;
        }

        public int DecimalPlaces { get; set; }
        public decimal Increment { get; set; }
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }

        public override Type ValueType
        {
            get { return typeof(decimal); }
        }

        public override object Clone()
        {
            // The grid creates each new row's cell by cloning the template; without these copies
            // new cells would fall back to the constructor defaults.
            DataGridViewNumericUpDownCell cell = (DataGridViewNumericUpDownCell)base.Clone();
            cell.DecimalPlaces = DecimalPlaces;
            cell.Increment = Increment;
            cell.Minimum = Minimum;
            cell.Maximum = Maximum;
            return cell;
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Null and DBNull show as an empty cell.
            if (value == null || value is DBNull)
            {
                return string.Empty;
            }
            // With DecimalPlaces 2, a value of 2.5 shows as "2.50", with the current culture's
            // decimal separator.
            return Convert.ToDecimal(value).ToString("F" + DecimalPlaces, CultureInfo.CurrentCulture);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // Throws on empty or non-numeric text; NumberStyles.Number accepts a sign, a decimal
            // point and thousands separators.
            decimal value = decimal.Parse(Convert.ToString(formattedValue), NumberStyles.Number, CultureInfo.CurrentCulture);
            if (Increment > 0)
            {
                // Snaps to the nearest multiple; decimal Math.Round rounds halves to even.
                // Increment 0.5: 1.3 becomes 1.3/0.5 = 2.6, then 3, then 1.5; 1.25 becomes 2.5,
                // then 2, then 1.0.
                value = Math.Round(value / Increment) * Increment;
            }
            // Clamped before rounding: with Minimum 0 and Maximum 100, an entered 150 is stored as
            // 100.
            return Math.Round(Math.Max(Minimum, Math.Min(Maximum, value)), DecimalPlaces);
        }
    }

    /// <summary>
    /// Grid column of DataGridViewNumericUpDownCell; its settings go to every cell.
    /// </summary>
    public class DataGridViewNumericUpDownColumn : DataGridViewColumn
    {
        public DataGridViewNumericUpDownColumn() : base(new DataGridViewNumericUpDownCell())
        {
        }

        /// <summary>
        /// Always updates the template; existing cells are updated and the column repainted only
        /// once the column belongs to a grid. Before that, rows get the settings by cloning the
        /// template.
        /// </summary>
        private void Set(Action<DataGridViewNumericUpDownCell> set)
        {
            set((DataGridViewNumericUpDownCell)CellTemplate);
            if (DataGridView != null)
            {
                foreach (DataGridViewRow row in DataGridView.Rows)
                {
                    // Cells of another type in this column are skipped.
                    DataGridViewNumericUpDownCell cell = row.Cells[Index] as DataGridViewNumericUpDownCell;
                    if (cell != null)
                    {
                        set(cell);
                    }
                }
                DataGridView.InvalidateColumn(Index);
            }
        }

        private DataGridViewNumericUpDownCell Template
        {
            get { return (DataGridViewNumericUpDownCell)CellTemplate; }
        }

        /// <summary>
        /// Each getter reads the template; each setter goes through Set so that the template and
        /// the existing cells stay the same.
        /// </summary>
        public int DecimalPlaces { get { return Template.DecimalPlaces; } set { Set(c => c.DecimalPlaces = value); } }
        public decimal Increment { get { return Template.Increment; } set { Set(c => c.Increment = value); } }
        public decimal Minimum { get { return Template.Minimum; } set { Set(c => c.Minimum = value); } }
        public decimal Maximum { get { return Template.Maximum; } set { Set(c => c.Maximum = value); } }
    }
}
