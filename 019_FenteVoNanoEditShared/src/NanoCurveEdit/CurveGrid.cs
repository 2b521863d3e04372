using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Resources;

using FenteVo.NanoEdit.Configuration;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Shared.DataGridViewNumericUpDownElements;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
	/// <summary>
	/// Provides functionality to edit table of curve points.
	/// </summary>
	public partial class CurveGrid : UserControl, ICurvePointManipulator, IExternalTextsControl
	{
		private uint minimumX = 0;

		public uint MinimumX
		{
			get { return minimumX; }
			set
			{
				minimumX = value;
				// Every setter reapplies both columns, including headers. Setting LabelX or LabelY
				// alone does not refresh a header; it shows after the next call here.
				InitUpDownColums();
			}
		}

		private uint maximumX = 0;

		public uint MaximumX
		{
			get { return maximumX; }
			set
			{
				maximumX = value;
				InitUpDownColums();
			}
		}

		private byte decimalPlacesX = 0;

		public byte DecimalPlacesX
		{
			get { return decimalPlacesX; }
			set
			{
				decimalPlacesX = value;
				InitUpDownColums();
			}
		}

		private byte decimalPlacesY = 0;

		public byte DecimalPlacesY
		{
			get { return decimalPlacesY; }
			set
			{
				decimalPlacesY = value;
				InitUpDownColums();
			}
		}

		public bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				// The grid text is grayed while disabled and goes back to this control's ForeColor
				// when enabled.
				this.dataGridViewEnterKeyEdit1.ForeColor = value ? this.ForeColor : SystemColors.GrayText;
			}
		}

		/// <summary>
		/// Represents column numbers of grid cells of one grid row.
		/// </summary>
		public enum GridCell : int
		{
			/// <summary>
			/// Values in X-axis.
			/// </summary>
			PointX = 1,

			/// <summary>
			/// Values in Y-axis.
			/// </summary>
			PointY = 2
		}

		private String labelX = String.Empty;

		public String LabelX
		{
			get { return labelX; }
			set { labelX = value; }
		}

		private String labelY = String.Empty;

		public String LabelY
		{
			get { return labelY; }
			set { labelY = value; }
		}

		/// <summary>
		/// Initializes curve grid controls.
		/// </summary>
		public CurveGrid()
		{
			InitializeComponent();

			/* Improve grid collor and selection color. */
			this.ColumnNo.DefaultCellStyle.ForeColor = SystemColors.Window;
			this.ColumnNo.DefaultCellStyle.SelectionBackColor = SystemColors.ControlDarkDark;
			this.ColumnX.DefaultCellStyle.SelectionBackColor = SystemColors.ControlDarkDark;
			this.ColumnY.DefaultCellStyle.SelectionBackColor = SystemColors.ControlDarkDark;

			/* Register for editing event handler. */
            this.dataGridViewEnterKeyEdit1.CellValueChanged += new DataGridViewCellEventHandler(this.dataGridViewEnterKeyEdit1_CellValueChanged);
			/* Register for selection changing handler. */
            this.dataGridViewEnterKeyEdit1.SelectionChanged += new EventHandler(this.dataGridViewEnterKeyEdit1_SelectionChanged);
		}

		/// <summary>
		/// Initializes up/down grid columns.
		/// </summary>
		protected void InitUpDownColums()
		{
            decimal minX, maxX;

            minX = ConvertMethods.UInt32ToDecimal(this.MinimumX, decimalPlacesX);
            maxX = ConvertMethods.UInt32ToDecimal(this.MaximumX, decimalPlacesX);

            InitUpDownColumn(ColumnX, LabelX, decimalPlacesX, minX, maxX);

            // The Y range is fixed rather than taken from properties, so edited values fit the
            // Int16 cast below.
            minX = ConvertMethods.Int32ToDecimal(-32767, decimalPlacesY);
            maxX = ConvertMethods.Int32ToDecimal(32767, decimalPlacesY);

            InitUpDownColumn(ColumnY, LabelY, decimalPlacesY, minX, maxX);
		}


		private void InitUpDownColumn(DataGridViewNumericUpDownColumn UpDownColumn, String ColumnName, byte DecimalPlaces, decimal Minimum, decimal Maximum)
		{
			UpDownColumn.DecimalPlaces = DecimalPlaces;
			UpDownColumn.Minimum = Minimum;
            UpDownColumn.Maximum = Maximum;
            UpDownColumn.Increment = ConvertMethods.Int32ToDecimal(1, DecimalPlaces);
            UpDownColumn.HeaderText = ColumnName;
		}

		/// <summary>
		/// Gets selected point.
		/// </summary>
		public CurvePoint SelectedPoint
		{
			get
			{
				// This uses the row of the current cell, not DataGridView.SelectedRows.
				DataGridViewRow dataGridRow = this.SelectedRow;
				if (dataGridRow != null)
				{
					return (CurvePoint)dataGridRow.Tag;
				}
				return null;
			}
		}

		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				try
				{
					base.BackColor = value;
					this.dataGridViewEnterKeyEdit1.BackgroundColor = value;
					foreach (DataGridViewRow row in this.dataGridViewEnterKeyEdit1.Rows)
					{
						// Cells 1 and 2 are X and Y. The number column keeps its own darker style.
						row.Cells[1].Style.BackColor = this.BackColor;
						row.Cells[2].Style.BackColor = this.BackColor;
					}
				}
				catch
				{
					// just in case of invalid initializations
				}
			}
		}

		/// <summary>
		/// Selects given point in the grid.
		/// </summary>
		/// <param name="Point">Point to be selected</param>
		public void SelectPoint(CurvePoint Point)
		{
			foreach (DataGridViewRow row in this.dataGridViewEnterKeyEdit1.Rows)
			{
				if (Point.Equals(row.Tag))
				{
					// Only the first row whose Tag equals Point is selected. Point must not be
					// null, or Equals throws.
					this.dataGridViewEnterKeyEdit1.CurrentCell = row.Cells[1];
					this.dataGridViewEnterKeyEdit1.Focus();
					return;
				}
			}
		}

		/// <summary>
		/// Adds given point to grid.
		/// </summary>
		/// <param name="Point">Point to be added</param>
		public void AddPoint(CurvePoint Point)
		{
			DataGridViewRow row = new DataGridViewRow();
			row.CreateCells(this.dataGridViewEnterKeyEdit1);
			row.Cells[1].Style.BackColor = this.BackColor;
			row.Cells[2].Style.BackColor = this.BackColor;
			// The count is read before the row is added, so Count + 1 is the new row's 1-based
			// position.
			row.Cells[0].Value = String.Format("{0}.", this.dataGridViewEnterKeyEdit1.Rows.Count + 1);
			row.Tag = Point;
			// The values are set before Rows.Add, while the row is not yet in the grid, so no
			// CellValueChanged or PointUpdate is raised for a new point.
			row.Cells[1].Value = ConvertMethods.UInt32ToDecimal(Point.X, this.DecimalPlacesX);
			row.Cells[2].Value = ConvertMethods.Int32ToDecimal(Point.Y, this.DecimalPlacesY);

			this.dataGridViewEnterKeyEdit1.Rows.Add(row);
			// Moving the current cell changes the selection, so PointSelected is raised for the
			// new point.
			this.dataGridViewEnterKeyEdit1.CurrentCell = row.Cells[1];
		}

		/// <summary>
		/// Adds given points to grid.
		/// </summary>
		/// <param name="Points">Points to be added</param>
		public void AddPoints(List<CurvePoint> Points)
		{
			this.dataGridViewEnterKeyEdit1.SuspendLayout();

			DataGridViewRow[] rows = new DataGridViewRow[Points.Count];
			int i = 0;
			// The count is taken before AddRange so numbering continues after existing rows. With
			// 3 rows present, new points get "4.", "5.", and so on.
			int count = this.dataGridViewEnterKeyEdit1.Rows.Count;

			foreach (CurvePoint point in Points)
			{
				DataGridViewRow row = new DataGridViewRow();
				row.CreateCells(this.dataGridViewEnterKeyEdit1);
				row.Cells[1].Style.BackColor = this.BackColor;
				row.Cells[2].Style.BackColor = this.BackColor;
				row.Cells[0].Value = String.Format("{0}.", i + count + 1);
				row.Tag = point;

				row.Cells[1].Value = ConvertMethods.UInt32ToDecimal(point.X, this.DecimalPlacesX);
				row.Cells[2].Value = ConvertMethods.Int32ToDecimal(point.Y, this.DecimalPlacesY);

				rows[i++] = row;
			}

			this.dataGridViewEnterKeyEdit1.Rows.AddRange(rows);

			this.dataGridViewEnterKeyEdit1.ResumeLayout();
		}

		/// <summary>
		/// Removes given point from grid.
		/// </summary>
		/// <param name="Point">Point to be removed</param>
		public void RemovePoint(CurvePoint Point)
		{
			Int32 index = -1;

			foreach (DataGridViewRow row in this.dataGridViewEnterKeyEdit1.Rows)
			{
				CurvePoint rowPoint = (CurvePoint)row.Tag;
				if (Point.Equals(rowPoint))
				{
					// The index is taken before removal. Afterwards it names the row that moved up
					// into the gap. If the removed row was last, or no row matched (-1), the new
					// last row is selected below.
					index = row.Index;
					this.dataGridViewEnterKeyEdit1.Rows.Remove(row);
					break;
				}
			}

			/* Uppdate point numbers */
			foreach (DataGridViewRow row in this.dataGridViewEnterKeyEdit1.Rows)
			{
				// Later rows shift up by one after a removal, so every row is renumbered to keep
				// the numbers 1-based and gapless.
				row.Cells[0].Value = String.Format("{0}.", row.Index + 1);
			}

			/* Try to select preceeding row */
			Int32 count = this.dataGridViewEnterKeyEdit1.RowCount;
			if (count > 0)
			{
				if (index < 0 || index >= count)
				{
					index = count - 1;
				}
				DataGridViewRow row = this.dataGridViewEnterKeyEdit1.Rows[index];
				this.dataGridViewEnterKeyEdit1.CurrentCell = row.Cells[1];
			}
		}

		/// <summary>
		/// Update point on given index
		/// </summary>
		/// <param name="Point"></param>
		public void UpdatePoint(CurvePoint Point)
		{
			foreach (DataGridViewRow dataRow in this.dataGridViewEnterKeyEdit1.Rows)
			{
				CurvePoint point = (CurvePoint)dataRow.Tag;
				if (point != null &&
					point.Equals(Point))
				{
					// The values come from the row's own Tag, which equals the argument. Setting a
					// cell Value on a row already in the grid raises CellValueChanged, so
					// PointUpdate fires again with these same values.
					dataRow.Cells[1].Value = ConvertMethods.UInt32ToDecimal(point.X,this.DecimalPlacesX);
					dataRow.Cells[2].Value = ConvertMethods.Int32ToDecimal(point.Y, this.DecimalPlacesY);
					this.dataGridViewEnterKeyEdit1.Invalidate();
					return;
				}
			}
		}

		/// <summary>
		/// Removes all point from grid.
		/// </summary>
		public void RemoveAllPoints()
		{
			this.dataGridViewEnterKeyEdit1.Rows.Clear();
		}

		/// <summary>
		/// Gets selected row of data grid.
		/// </summary>
		protected DataGridViewRow SelectedRow
		{
			get
			{
				if (this.dataGridViewEnterKeyEdit1.CurrentCell != null)
				{
					return this.dataGridViewEnterKeyEdit1.CurrentCell.OwningRow;
				}
				return null;
			}
		}

		/// <summary>
		/// Represents method for dynamic update of point.
		/// </summary>
		public event CurvePointUpdateDelegate PointUpdate;


		/// <summary>
		/// Handler method for grid cell value changing.
		/// </summary>
		/// <param name="sender">Event sender object</param>
		/// <param name="e">Event arguments</param>
		private void dataGridViewEnterKeyEdit1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// Row index -1 is the header row. Column 0 holds the read-only number, so only X and Y
			// edits are reported.
			if (e.RowIndex >= 0)
			{
				if (e.ColumnIndex == (int)CurveGrid.GridCell.PointX ||
					e.ColumnIndex == (int)CurveGrid.GridCell.PointY)
				{
					DataGridViewNumericUpDownCell cell = (DataGridViewNumericUpDownCell)this.dataGridViewEnterKeyEdit1.Rows[e.RowIndex].Cells[e.ColumnIndex];
					if (cell != null)
					{
						try
						{
							Decimal value = Convert.ToDecimal(cell.Value);
							CurvePoint Point = (CurvePoint)this.dataGridViewEnterKeyEdit1.Rows[e.RowIndex].Tag;
							if (Point != null)
							{
								UInt32 newX = Point.X;
								Int16 newY = Point.Y;
								if (e.ColumnIndex == (int)CurveGrid.GridCell.PointX)
								{
									newX = ConvertMethods.DecimalToUInt32(value, this.decimalPlacesX);
								}
								else if (e.ColumnIndex == (int)CurveGrid.GridCell.PointY)
								{
									newY = (Int16)ConvertMethods.DecimalToInt32(value, this.decimalPlacesY);
								}

								if (PointUpdate != null)
								{
									// Point itself is not changed here. Handlers must apply
									// NewX/NewY. The coordinate that was not edited keeps the
									// point's current value.
									PointUpdate(this, new CurvePointUpdateEventArgs(Point, newX, newY));
								}
							}
						}
						catch
						{ /* Unable to update value */}
					}
				}
			}
		}

		/// <summary>
		/// Occurs when a point is selected in the grid.
		/// </summary>
		public event CurvePointDelegate PointSelected;

		/// <summary>
		/// Handler method for grid selection changing.
		/// </summary>
		/// <param name="sender">Event sender object</param>
		/// <param name="e">Event arguments</param>
		private void dataGridViewEnterKeyEdit1_SelectionChanged(object sender, EventArgs e)
		{
			if (PointSelected != null)
			{
				DataGridViewRow dataGridRow = this.SelectedRow;
				if (dataGridRow != null)
				{
					// Nothing is raised when no current cell exists, for example on an empty grid.
					PointSelected(this, new CurvePointEventArgs((CurvePoint)dataGridRow.Tag));
				}
			}
		}

		public void UpdateTexts(UserTextsXml userTexts)
		{
			// Only the number header is translated. The X and Y headers come from LabelX and
			// LabelY.
			this.ColumnNo.HeaderText = userTexts.GetText("curveEditGridColumnNumber");
		}

	}

	/// <summary>
	/// Provides functionality of event arguments for selection changing using class methods.
	/// </summary>
	public class CurvePointEventArgs : EventArgs
	{
		/// <summary>
		/// Point to be selected
		/// </summary>
		public CurvePoint Point;

		/// <summary>
		/// Initializes new instance of CurvePoint event arguments.
		/// </summary>
		/// <param name="Point">New selected point.</param>
		public CurvePointEventArgs(CurvePoint Point)
		{
			this.Point = Point;
		}
	}

	/// <summary>
	/// Provides functionality of event arguments for dynamic update of point using class methods.
	/// </summary>
	public class CurvePointUpdateEventArgs : EventArgs
	{
		/// <summary>
		/// Point to be updated.
		/// </summary>
		public CurvePoint Point;

		/// <summary>
		/// New X value of point.
		/// </summary>
		public UInt32 NewX;

		/// <summary>
		/// New Y value of point.
		/// </summary>
		public Int16 NewY;

		/// <summary>
		/// Initializes new instance of CurvePointUpdate event arguments.
		/// </summary>
		/// <param name="Point">Point to be updated</param>
		/// <param name="NewX">New X value of point</param>
		/// <param name="NewY">New Y value of point</param>
		public CurvePointUpdateEventArgs(CurvePoint Point, UInt32 NewX, Int16 NewY)
		{
			this.Point = Point;
			this.NewX = NewX;
			this.NewY = NewY;
		}
	}
}
