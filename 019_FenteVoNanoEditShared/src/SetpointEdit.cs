/*
 * Shows one configuration parameter as a labelled row with either a numeric spin box or a
 * drop-down list, chosen by the parameter's data type. Setting Parameter runs Init, which fills
 * the labels and prepares the matching editor while _initialization is set, so values loaded into
 * the editor are not written back. User edits from either editor go through ValueChanged, which
 * stores the value in the parameter and raises AfterChange. Tooltips are rebuilt each time one
 * pops up, and the spin box limits are reset whenever it gains focus.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using FenteVo.NanoEdit.Configuration;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Controls.Components;
using System.Drawing;

namespace FenteVo.NanoEdit.Shared
{
	/// <summary>
	/// Control for displaying config parameter.
	/// </summary>
	public partial class SetpointEdit : UserControl, IExternalTextsControl
	{
		/// <summary>
		/// Delegate method for handling the change of setpoint
		/// </summary>
		public delegate void SetpointEditChange(object sender, SetpointEditChangeArgs e);

		/// <summary>
		/// Occurs after setpoint value was changed by the user.
		/// </summary>
		public event SetpointEditChange AfterChange;
		
		/// <summary>
		/// Occures, when control is painting. Used for change control background.
		/// </summary>
		public event PaintEventHandler PaintSetpointEditBackgroundImage;
		
		/// <summary>
		/// Repaints background, when controll redraws itself.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The base background is painted first, so subscribers draw on top of it.
			base.OnPaintBackground(e);
			if (PaintSetpointEditBackgroundImage != null)
				PaintSetpointEditBackgroundImage(this, e);
		}
		
		#region ComboBoxItem class

		class ComboBoxItem
		{
			string _name;
			public string Name
			{
				get { return _name; }
			}
			int _value;
			public int Value
			{
				get { return _value; }
			}

			public ComboBoxItem(CfgParameter parameter, int value)
			{ 
				// The item text comes from the user texts under a key built from the value and
				// then the parameter number, e.g. value 2 of parameter 15 gives "strlst_2_15".
				_name = parameter.Cfg.UserTexts.GetText(String.Format("strlst_{0}_{1}", value, parameter.Number));
				_value = value;
			}

			public override string ToString()
			{
				return Name;
			}
		}

		#endregion
		
		#region Private attributes

		/// <summary>
		/// Set while UpdateTooltip runs, so a nested call returns at once.
		/// </summary>
		private bool _updatingTooltip = false;
		/// <summary>
		/// True while Init loads the editors, so that ValueChanged ignores the change events this
		/// raises.
		/// </summary>
		private bool _initialization = false;
		CfgParameter _parameter = null;

		#endregion

		#region Private methods

		/// <summary>
		/// Both editors have NoScrollUpDown set and forward wheel events here, so the wheel reaches
		/// this control's own MouseWheel subscribers.
		/// </summary>
		private void comboBox_MouseWheelOnNoScrollUpDown(object sender, MouseEventArgs e)
		{
			this.OnMouseWheel(e);
		}

		private void numericUpDown_MouseWheelOnNoScrollUpDown(object sender, MouseEventArgs e)
		{
			this.OnMouseWheel(e);
		}

		private void toolTip_Popup(object sender, PopupEventArgs e)
		{
			// The spin box or one of its child controls may be the associated control, so both are
			// accepted.
			if (e.AssociatedControl.Parent == numericUpDown || e.AssociatedControl == numericUpDown)
			{
				UpdateTooltip(numericUpDown, _parameter);
			}
			else if (e.AssociatedControl == comboBox)
			{
				UpdateTooltip(comboBox, _parameter);
			}
		}

		private void numericUpDown_Enter(object sender, EventArgs e)
		{
			// Setting Minimum or Maximum clamps the current Value, so a value left out of range by
			// Init is pulled into range here and, since _initialization is false, stored in the
			// parameter.
			UpdateNumericUpDownLimits(_parameter);
		}

		private void comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// No item is selected after Items.Clear or when the value is invalid.
			if (comboBox.SelectedItem != null)
				ValueChanged((decimal)((ComboBoxItem)comboBox.SelectedItem).Value);
		}

		private void numericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			ValueChanged(numericUpDown.Value);
		}

		private void CommObjHelpRequested(object sender, HelpEventArgs hlpevent) 
		{
			ControllerHelp.ShowHelp(Parameter);
		}

		#region Control processing methods

		private void ValueChanged(decimal value)
		{
			// An unchanged value raises no AfterChange.
			if (_initialization || Parameter.DataAsDecimal == value)
			{ 
				return;
			}
			Parameter.DataAsDecimal = value;
			if (AfterChange != null)
			{
				SetpointEditChangeArgs args = new SetpointEditChangeArgs(Parameter);
				this.AfterChange(this, args);
			}
		}

		private void UpdateTooltip(Control control, CfgParameter parameter)
		{
			if (_updatingTooltip)
				return;

			_updatingTooltip = true;
			try
			{
				// The tooltip lists the name, the configuration name if it differs, an
				// out-of-range note, the limits for non-list types, and the number when Ctrl+Shift
				// is held.
				string tooltip = parameter.Name; // Name in configuration

				if (!tooltip.Equals(parameter.NameInConfigurationAsString))
				{
					tooltip += "\r\n" + parameter.Cfg.UserTexts.GetText("netSetpointNameInCfg")
								+ parameter.NameInConfigurationAsString; /// Configuration name
				}

				if (!parameter.IsValid)
				{
					tooltip += "\r\n"
							+ parameter.Cfg.UserTexts.GetText("netSetpointIsOutOfRange"); /// Value out of range
				}

				// Do not add limits for enumerations
				if (parameter.Type != DataType.StrList)
				{
					tooltip += "\r\n";
					
					if (parameter.LowLimitVariable) // Low limit is a expression
					{
						tooltip += String.Format(parameter.Cfg.UserTexts.GetText("netSetpointLimitName"), /// Limit:
							parameter.LowLimitParameter.Name);
					}

					// Actual format
					string format = "{0:0." + new String('0', (int)parameter.Dimension.DecimalPlaces) + "}";

					tooltip += String.Format(parameter.Cfg.UserTexts.GetText("netSetpointLimit"), /// Limit
						String.Format(format, parameter.LowLimit), String.Format(format, parameter.HighLimit));

					if (parameter.HighLimitVariable) // High limit is a expression
					{
						tooltip += String.Format(parameter.Cfg.UserTexts.GetText("netSetpointLimitName"), /// Limit
							parameter.HighLimitParameter.Name);
					}
				}

				// Number
				if (Control.ModifierKeys == (Keys.Shift | Keys.Control))
				{
					tooltip += "\r\nNumber: " + parameter.Number.ToString();
				}

				toolTip.SetToolTip(control, tooltip);
			}
			finally
			{
				_updatingTooltip = false;
			}
		}

		private void UpdateControlColor(CfgParameter parameter)
		{
			if (parameter.IsValid)
			{
				numericUpDown.BackColor = SystemColors.Window;
				comboBox.BackColor = SystemColors.Window;
			}
			else
			{
				numericUpDown.BackColor = Color.Yellow;
				comboBox.BackColor = Color.Yellow;
			}
		}

		/// <summary>
		/// With canExtend, an invalid value widens the range to include it: limits 0..100 with
		/// value 120 give 0..120, value -5 gives -5..100. An invalid value within the limits leaves
		/// both bounds at 0.
		/// </summary>
		private void UpdateNumericUpDownLimits(CfgParameter parameter, bool canExtend = false)
		{
			decimal low;
			decimal high;

			if (canExtend && !parameter.IsValid)
			{
				low = 0;
				high = 0;

				if (parameter.DataAsDecimal < parameter.LowLimit)
				{
					low = parameter.DataAsDecimal;
					high = parameter.HighLimit;
				}

				if (parameter.DataAsDecimal > parameter.HighLimit)
				{
					low = parameter.LowLimit;
					high = parameter.DataAsDecimal;
				}
			}
			else
			{
				low = parameter.LowLimit;
				high = parameter.HighLimit;
			}

			numericUpDown.Minimum = low;
			numericUpDown.Maximum = high;
		}

		private void InitNumericUpDown(CfgParameter parameter)
			// Initialize for numerics: float, signed, unsigned, stringAsAscii, stringAsUnicode, logical
		{
			numericUpDown.DecimalPlaces = (int)parameter.Dimension.DecimalPlaces;
			// One step is one unit of the last decimal place: 2 places give 0.01.
			numericUpDown.Increment = 1.0M / (decimal)Math.Pow(10.0, numericUpDown.DecimalPlaces);

			UpdateTooltip(numericUpDown, parameter);

			// Limits are set before Value, since NumericUpDown throws when Value lies outside
			// Minimum..Maximum.
			UpdateNumericUpDownLimits(parameter, true);

			numericUpDown.Value = parameter.DataAsDecimal;

			UpdateControlColor(parameter);
		}

		private void InitComboBox(CfgParameter parameter)
			// Initialize for enumerateType
		{
			comboBox.Items.Clear();

			ComboBoxItem currentItem = null;

			// One item per integer from LowLimit to HighLimit inclusive; limits 0 and 3 give four
			// items.
			for (int i = (int)parameter.LowLimit; i <= (int)parameter.HighLimit; ++i)
			{
				ComboBoxItem item = new ComboBoxItem(parameter, i);
				comboBox.Items.Add(item);
				if (parameter.DataAsInt == i)
				{
					currentItem = item;
				}
			}

			UpdateControlColor(parameter);
			
			// An invalid value leaves nothing selected and the list is shown yellow.
			if (parameter.IsValid)
			{
				comboBox.SelectedItem = currentItem;
			}

			UpdateTooltip(comboBox, parameter);
		}

		private void Init(CfgParameter parameter)
		{
			if (parameter == null)
				return;

			labelName.Text = parameter.Name;
			// Parameter returns _parameter, the same object as the argument here.
			labelDimension.Text = Parameter.Dimension.ToString();

			// Both editors are hidden first; a type not listed below leaves both hidden.
			comboBoxBorderPanel.Visible = false;
			numericUpDown.Visible = false;

			// Reset in finally so a failing init does not leave user edits ignored.
			_initialization = true;

			try
			{
				switch (parameter.Type)
				{
					case DataType.Flo:
					case DataType.Int8:
					case DataType.Int16:
					case DataType.Int32:
					case DataType.Uns8:
					case DataType.Uns16:
					case DataType.Uns32:
					case DataType.ShortStr:
					case DataType.LongStr:
					case DataType.Bin8:
					case DataType.Bin16:
					case DataType.Bin32:
						InitNumericUpDown(parameter);
						numericUpDown.Visible = true;
						break;
					case DataType.StrList:
						InitComboBox(parameter);
						comboBoxBorderPanel.Visible = true;
						break;
				}
			}
			finally
			{
				_initialization = false;
			}
		}
		#endregion

		#endregion

		#region Public methods

		/// <summary>
		/// Set double buffering to true and call constructor of base class. Initialize components.
		/// Link custom process methods.
		/// </summary>
		public SetpointEdit()
		{
			// Double buffering keeps the background drawn by PaintSetpointEditBackgroundImage
			// subscribers from flickering.
			SetStyle(
				ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();

			InitializeComponent();

			numericUpDown.MouseWheelOnNoScrollUpDown += new MouseEventHandler(numericUpDown_MouseWheelOnNoScrollUpDown);
			comboBox.MouseWheelOnNoScrollUpDown += new MouseEventHandler(comboBox_MouseWheelOnNoScrollUpDown);
		}

		public void UpdateData()
		{
			UpdateControlColor(_parameter);
		}

		public void UpdateTexts(UserTextsXml userTexts)
		{
			// Init reads texts from the parameter's configuration, not from the argument.
			Init(_parameter);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Configuration parameter that will be displayed by this control.
		/// </summary>
		[Browsable(false)]
		public CfgParameter Parameter
		{
			set
			{
				_parameter = value;
				// Assigning the parameter rebuilds the whole row; null leaves the controls as they
				// are.
				Init(_parameter);
			}
			get
			{
				return _parameter;
			}
		}
		#endregion
	}
}
