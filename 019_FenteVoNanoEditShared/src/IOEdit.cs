/*
 * Edits one input or output. Setting SelectedIO shows its connector and fills the fields, and Cfg
 * must be set first because the lists of functions and curves come from it. InitFields fills the
 * function list, the negation box and the curve controls while _initialization is set, so the
 * change events this causes do not write back. Each user edit writes into the CfgIO, calls
 * Cfg.Change, redraws the back panel and fills the fields again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenteVo.ExternalUserTexts;
using FenteVo.NanoEdit.Configuration;
using FenteVo.NanoEdit.Shared.BackPanel;

namespace FenteVo.NanoEdit.Shared
{
    /// <summary>
    /// Editor of one input or output: its connector of the back panel (a click on another terminal
    /// raises TerminalSelected), its logical function, its polarity and, for an analog input, its
    /// user curve (EditUserCurve opens the curve). Every edit marks the configuration changed.
    /// </summary>
    public class IOEdit : UserControl, IExternalTextsControl
    {
        private readonly BackPanelOverview _backPanel = new BackPanelOverview();
        private readonly Label _nameLabel = new Label();
        private readonly Label _functionLabel = new Label();
        private readonly ComboBox _function = new ComboBox();
        private readonly CheckBox _negation = new CheckBox();
        private readonly Label _curveLabel = new Label();
        private readonly ComboBox _curve = new ComboBox();
        private readonly LinkLabel _editCurve = new LinkLabel();
        private CfgIO _selectedIO;
        /// <summary>
        /// True while InitFields sets the controls; the handlers skip their work then, otherwise
        /// filling the lists would write back into the IO and call Changed in a loop.
        /// </summary>
        private bool _initialization;

        [System.ComponentModel.Description("Occurs when user select the connector")]
        public event ConfigurationTreeSelectNodeEventHandler TerminalSelected;

        [System.ComponentModel.Description("Occurs when user wants to edit the user curve of the input")]
        public event ConfigurationTreeSelectNodeEventHandler EditUserCurve;

        public IOEdit()
        {
            _backPanel.Dock = DockStyle.Top;
            _backPanel.Height = 200;
            // Forwards the back panel's terminal selection with this control as sender.
            _backPanel.TerminalSelected += (sender, e) => TerminalSelected?.Invoke(this, e);

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true, Padding = new Padding(10) };
            _nameLabel.AutoSize = true;
            _nameLabel.Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold);
            _functionLabel.Name = "ioEditFunction";
            _curveLabel.Name = "ioEditCurve";
            _negation.Name = "ioEditNegation";
            _editCurve.Name = "ioEditEditCurve";
            foreach (Control control in new Control[] { _functionLabel, _curveLabel, _negation, _editCurve })
            {
                control.AutoSize = true;
            }
            _function.DropDownStyle = ComboBoxStyle.DropDownList;
            _function.Width = 250;
            _curve.DropDownStyle = ComboBoxStyle.DropDownList;
            _curve.Width = 250;
            _curve.DisplayMember = "Name";
            _function.SelectedIndexChanged += function_SelectedIndexChanged;
            _negation.CheckedChanged += negation_CheckedChanged;
            _curve.SelectedIndexChanged += curve_SelectedIndexChanged;
            // Casts to CfgInput without a check; the link is visible only for an analog input that
            // has a curve.
            _editCurve.LinkClicked += (sender, e) => EditUserCurve?.Invoke(this, new ConfigurationTreeSelectNodeEventArgs(((CfgInput)_selectedIO).UserCurve));

            layout.Controls.Add(_nameLabel, 0, 0);
            layout.SetColumnSpan(_nameLabel, 2);
            layout.Controls.Add(_functionLabel, 0, 1);
            layout.Controls.Add(_function, 1, 1);
            layout.Controls.Add(_negation, 1, 2);
            layout.Controls.Add(_curveLabel, 0, 3);
            layout.Controls.Add(_curve, 1, 3);
            layout.Controls.Add(_editCurve, 1, 4);
            Controls.Add(layout);
            // Added after the filling layout, so docking gives the back panel the top strip first
            // and the layout takes the space left below it.
            Controls.Add(_backPanel);
        }

        /// <summary>
        /// Kept in the back panel overview; InitFields reads the logical functions and curves from
        /// it.
        /// </summary>
        public InteliNanoCfg Cfg
        {
            get { return _backPanel.Cfg; }
            set { _backPanel.Cfg = value; }
        }

        public BackPanelFile BackPanelFile
        {
            get { return _backPanel.BackPanelFile; }
            set { _backPanel.BackPanelFile = value; }
        }

        public RulesAnalyser RulesAnalyser { get; set; }

        /// <summary>
        /// With it, the functions that the input or output can't take at its position are left out
        /// of the list; without it, they are listed as well.
        /// </summary>
        public bool HideUnconfigurableFunctions { get; set; }

        public CfgIO SelectedIO
        {
            get { return _selectedIO; }
            set
            {
                _selectedIO = value;
                // Any IO that is not a CfgInput is treated as an output.
                _backPanel.ConfigurationGrop = value is CfgInput ? TerminalGroup.Inputs : TerminalGroup.Outputs;
                _backPanel.DisplayBackPanel(value);
                _backPanel.SelectedIO = value;
                InitFields();
            }
        }

        /// <summary>
        /// False for a hidden function or one whose AllowedPositions entry for the IO's index is
        /// false; an index past the array's end counts as allowed, e.g. length 4 and index 6. A
        /// logical input is also refused while the rules analyser reports any active Unconfigure
        /// condition for it; outputs, or a null RulesAnalyser, skip that check.
        /// </summary>
        private bool Configurable(CfgLogicalIO logicalIO)
        {
            int position = _selectedIO.Index;
            if (logicalIO.Hidden || (position < logicalIO.AllowedPositions.Length && !logicalIO.AllowedPositions[position]))
            {
                return false;
            }
            CfgLogicalInput logicalInput = logicalIO as CfgLogicalInput;
            return logicalInput == null || RulesAnalyser == null
                || RulesAnalyser.GetActiveLogicalInputConditions(Rule.RuleAction.Unconfigure, logicalInput).Count == 0;
        }

        private void InitFields()
        {
            _initialization = true;
            try
            {
                _nameLabel.Text = _selectedIO.Name;
                CfgLogicalIO current = _selectedIO.GetLogicalIo();
                IEnumerable<CfgLogicalIO> functions = _selectedIO is CfgInput
                    ? Cfg.SubTables.LogicalInputs.Items.Cast<CfgLogicalIO>()
                    : Cfg.SubTables.LogicalOutputs.Items.Cast<CfgLogicalIO>();
                _function.Items.Clear();
                foreach (CfgLogicalIO function in functions)
                {
                    // The current function is always listed, even when filtered out, so that it
                    // can be selected below.
                    if (function == current || !HideUnconfigurableFunctions || Configurable(function))
                    {
                        _function.Items.Add(function);
                    }
                }
                _function.SelectedItem = current;
                _negation.Checked = _selectedIO.Negation;
                // A disabled IO locks the function and negation only; the curve list stays usable.
                _negation.Enabled = _selectedIO.Enabled;
                _function.Enabled = _selectedIO.Enabled;

                CfgInput input = _selectedIO as CfgInput;
                bool analog = input != null && input.Kind == CfgInput.InputKind.Analog;
                // The curve controls exist for analog inputs only; the list is refilled with all
                // curves of the configuration.
                _curveLabel.Visible = _curve.Visible = analog;
                _curve.Items.Clear();
                if (analog)
                {
                    _curve.Items.AddRange(Cfg.SubTables.Curves.Items.ToArray());
                    _curve.SelectedItem = input.UserCurve;
                }
                // The edit link needs a curve to open.
                _editCurve.Visible = analog && input.UserCurve != null;
            }
            finally
            {
                // Reset even when filling fails, so later user edits are not ignored.
                _initialization = false;
            }
        }

        /// <summary>
        /// The fields are refilled because a new function changes which entries pass the filter.
        /// </summary>
        private void Changed()
        {
            Cfg.Change();
            _backPanel.DisplayBackPanel(_selectedIO);
            _backPanel.SelectedIO = _selectedIO;
            InitFields();
        }

        private void function_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null selection, as after the list is cleared, is ignored.
            if (_initialization || _function.SelectedItem == null)
            {
                return;
            }
            if (_selectedIO is CfgInput)
            {
                ((CfgInput)_selectedIO).LogicalInput = (CfgLogicalInput)_function.SelectedItem;
            }
            else
            {
                ((CfgOutput)_selectedIO).LogicalOutput = (CfgLogicalOutput)_function.SelectedItem;
            }
            Changed();
        }

        private void negation_CheckedChanged(object sender, EventArgs e)
        {
            if (!_initialization)
            {
                _selectedIO.Negation = _negation.Checked;
                Changed();
            }
        }

        private void curve_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_initialization && _curve.SelectedItem != null)
            {
                ((CfgInput)_selectedIO).UserCurve = (CfgUserCurve)_curve.SelectedItem;
                Changed();
            }
        }

        public void UpdateTexts(UserTextsXml userTexts)
        {
            // Texts are looked up by the names given in the constructor; the name label and the
            // lists are not translated.
            foreach (Control control in new Control[] { _functionLabel, _curveLabel, _negation, _editCurve })
            {
                control.Text = userTexts.GetText(control.Name);
            }
        }
    }
}
