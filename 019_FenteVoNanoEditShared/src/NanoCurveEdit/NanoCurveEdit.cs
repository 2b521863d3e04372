/*
 * Edits one user curve. The constructor builds a CurveManager from the curve and a
 * primary-dimensions file, copies its axis settings into the chart and the grid, registers both as
 * manipulators and fills them. The toolbar and the context menu add, remove, import and export
 * points through the manager. The logical-input, dimension and resolution controls write straight
 * into the curve configuration, then ProcessChange refreshes the manager, the texts and both
 * views. The initialization flag keeps the change handlers quiet while the code fills those
 * controls itself. Message texts stay empty until UpdateTexts runs with non-null texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FenteVo.NanoEdit.Configuration;
using FenteVo.ExternalUserTexts;
using System.IO;
using FenteVo.Library.EngineControlUnit;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    /// <summary>
    /// Curve editing area control
    /// </summary>
    public partial class NanoCurveEdit : UserControl, IExternalTextsControl
    {
        /// <summary>
        /// Captions and messages for the message boxes, plus the chart title. UpdateTexts fills
        /// them; until then a dialog shows empty text.
        /// </summary>
        private string textIncorrectResolutionTitle = string.Empty;
        private string textErrorImportTitle = string.Empty;
        private string textChartTitle = string.Empty;
        private string textPointsOutOfRangeTitle = string.Empty;

        private string textIncorrectResolutionMessage = string.Empty;
        private string textErrorImportMessage = string.Empty;
        private string textPointsOutOfRangeMessage = string.Empty;

        /// <summary>
        /// Holds the points and axis settings; the chart and the grid are registered with it as
        /// manipulators.
        /// </summary>
        private CurveManager curveManager;
        /// <summary>
        /// Set only by UpdateTexts and read by the logical-input handler when it asks for
        /// confirmation.
        /// </summary>
        private UserTextsXml userTexts;

        /// <summary>
        /// The curve being edited; the handlers write LogicalInput and UserDimension into it
        /// directly.
        /// </summary>
        private CfgUserCurve userCurve;

        /// <summary>
        /// True while the code itself fills or resets the combo boxes or the text box, so their
        /// change handlers return early instead of treating that as a user edit.
        /// </summary>
        private bool initialization;

        /// <summary>
        /// SplitterDistance only stores its percentage in splitterDistance until Load sets this
        /// flag; after that the setter converts the percentage to pixels.
        /// </summary>
        private bool loaded;
        private int splitterDistance;

        /// <summary>
        /// Changed by the import and export handlers to the folder of the last chosen file.
        /// </summary>
        private string curvesDirectory;

        #region Properties

        /// <summary>
        /// Distance between grid and chart area in percent (0-100)
        /// </summary>
        public int SplitterDistance
        {
            // Converts pixels to a percentage of the width, rounded: a distance of 409 on a width
            // of 570 gives 100*409/570 = 71.75, returned as 72.
            get
            {
                return (int)Math.Round(100.0 * splitContainerMain.SplitterDistance / splitContainerMain.Width);
            }
            // Integer math when applied: 50 on a width of 570 gives 50*570/100 = 285 pixels.
            set
            {
                splitterDistance = value;
                if (loaded)
                {
                    splitContainerMain.SplitterDistance = value * splitContainerMain.Width / 100;
                }
            }
        }

        public string CurvesDirectory
        {
            get { return curvesDirectory; }
            // Replaces the custom places of both file dialogs with this single folder.
            set
            {
                curvesDirectory = value;
                curveEditExportFileDialog.CustomPlaces.Clear();
                curveEditExportFileDialog.CustomPlaces.Add(value);
                curveEditImportFileDialog.CustomPlaces.Clear();
                curveEditImportFileDialog.CustomPlaces.Add(value);
            }
        }

        /// <summary>
        /// In this control it decides only whether the logical-input panel is visible.
        /// </summary>
        public bool LaiConfigurationEnabled { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userCurve">Curve for editing</param>
        /// <param name="primaryDimensionsFile">configuration file with primary input dimensions</param>
        public NanoCurveEdit(CfgUserCurve userCurve, string primaryDimensionsFile, bool laiConfigurationEnabled)
        {
            // The order matters: the designer controls must exist before the Init methods write to
            // them. The manager must exist before the axis settings are read. Both manipulators
            // must be registered before PopulateAll so both get the points. The chart title is
            // still empty here.
            InitializeComponent();

            LaiConfigurationEnabled = laiConfigurationEnabled;
            panelLogicalAnalogInput.Visible = LaiConfigurationEnabled;
            this.userCurve = userCurve;
            curveManager = new CurveManager(userCurve, primaryDimensionsFile);

            InitChart();
            InitGrid();
            InitLogicalAnalogInputs();
            InitDimensionAndResolution();

            curveManager.RegisterManipulator(curveChart1);
            curveManager.RegisterManipulator(curveGrid1);

            curveManager.PopulateAll();

            // Runs after populating, so add and remove reflect the loaded point count.
            UpdateButtonStates();
        }
        #endregion

        #region Init methods

        /// <summary>
        /// Copies the title and the axis settings from the manager. ProcessChange and UpdateTexts
        /// call it again to pick up new dimensions and the formatted title.
        /// </summary>
        private void InitChart()
        {
            curveChart1.Title = textChartTitle;
            curveChart1.LabelX = curveManager.NameXAxis;
            curveChart1.LabelY = curveManager.NameYAxis;
            curveChart1.DecimalPlacesX = curveManager.DecimalPlacesX;
            curveChart1.DecimalPlacesY = curveManager.DecimalPlacesY;
            curveChart1.MinimumX = curveManager.MinimumX;
            curveChart1.MaximumX = curveManager.MaximumX;
        }

        /// <summary>
        /// Same as InitChart without the title; called again from ProcessChange after dimension or
        /// resolution changes.
        /// </summary>
        private void InitGrid()
        {
            curveGrid1.LabelX = curveManager.NameXAxis;
            curveGrid1.LabelY = curveManager.NameYAxis;
            curveGrid1.DecimalPlacesX = curveManager.DecimalPlacesX;
            curveGrid1.DecimalPlacesY = curveManager.DecimalPlacesY;
            curveGrid1.MinimumX = curveManager.MinimumX;
            curveGrid1.MaximumX = curveManager.MaximumX;
        }

        /// <summary>
        /// Rebuilds the list with a placeholder first (LogicalIO null, text from the
        /// configuration's own user texts), then each logical analog input from the manager. It
        /// then selects the curve's current input. The finally block clears the flag even if this
        /// throws.
        /// </summary>
        private void InitLogicalAnalogInputs()
        {
            comboBoxLAI.BeginUpdate();
            initialization = true;

            try
            {
                comboBoxLAI.Items.Clear();
                comboBoxLAI.Items.Add(new LogicalIOComboBoxItem(userCurve.Cfg.UserTexts.GetText("curveEditLAINotConfigured")));
                foreach (CfgLogicalInput logicalInput in curveManager.LogicalAnalogInputs)
                {
                    comboBoxLAI.Items.Add(new LogicalIOComboBoxItem(logicalInput));
                }
                SetLogicalIOComboBoxItem(userCurve.LogicalInput);
            }
            finally
            {
                comboBoxLAI.EndUpdate();
                initialization = false;
            }
        }

        /// <summary>
        /// The panel shows only when the configuration supports the UserDimensions table and the
        /// curve has a user dimension. The early return still passes through finally, which clears
        /// the flag.
        /// </summary>
        private void InitDimensionAndResolution()
        {
            resolutionComboBox.BeginUpdate();
            initialization = true;

            try
            {
                CfgUserDimension ud = userCurve.UserDimension;

                dimensionPanel.Visible = userCurve.Cfg.SubTables.Supported(TableCode.UserDimensions) && (ud != null);
                if (!dimensionPanel.Visible)
                {
                    return;
                }

                resolutionComboBox.Items.Clear();
                // Item index equals the number of decimal places: index 2 formats 0.01 with "0.00"
                // as "0.01", and index 5 gives "0.00001".
                for (int i = 0; i < 6; i++)
                {
                    resolutionComboBox.Items.Add((1.0 / Math.Pow(10.0, i)).ToString("0." + new string('0', i)));
                }
                // Needs DecimalPlaces between 0 and 5; the resolution handler writes the chosen
                // index back as DecimalPlaces.
                resolutionComboBox.SelectedIndex = (int)ud.DecimalPlaces;

                // MaxLength limits only what the user types; the Text assigned next is not cut to
                // it.
                dimensionTextBox.MaxLength = 4;
                dimensionTextBox.Text = ud.Dimension;
            }
            finally
            {
                resolutionComboBox.EndUpdate();
                initialization = false;
            }
        }
        #endregion

        #region Event process methods

        /// <summary>
        /// The toolbar and the context menu share AddNewPoint and RemoveSelectedPoint.
        /// </summary>
        private void curveEditToolStripAddPoint_Click(object sender, EventArgs e)
        {
            AddNewPoint();
        }

        private void curveEditToolStripRemovePoint_Click(object sender, EventArgs e)
        {
            RemoveSelectedPoint();
        }

        /// <summary>
        /// Imports points from a curve file. Declining a dialog ends the import early. Any
        /// exception, including the too-few-points one, ends in the generic import error message.
        /// </summary>
        private void curveEditToolStripImportPoints_Click(object sender, EventArgs e)
        {
            curveEditImportFileDialog.InitialDirectory = CurvesDirectory;

            if (curveEditImportFileDialog.ShowDialog() == DialogResult.OK)
            {
                XMLCurve xMLCurve = new XMLCurve();

                try
                {
                    xMLCurve.LoadFromXML(curveEditImportFileDialog.FileName);

                    // A file with fewer points than the manager's minimum is rejected through the
                    // catch below.
                    if (xMLCurve.Points.Count < curveManager.MinPoints)
                    {
                        throw new Exception("Too small number of points");
                    }

                    // The file's X range is converted to the manager's X decimals before it is
                    // checked against the limits of the curve's logical input. Declining returns
                    // before anything is changed.
                    if (!IsPrimaryDimensionAccepted(userCurve.LogicalInput,
                        DecimalsConverter.ConvertUint(xMLCurve.DecimalPlacesX, curveManager.DecimalPlacesX, xMLCurve.MinimumX),
                        DecimalsConverter.ConvertUint(xMLCurve.DecimalPlacesX, curveManager.DecimalPlacesX, xMLCurve.MaximumX)))
                    {
                        return;
                    }

                    // Warns when the X decimals differ, or when the Y decimals differ and there is
                    // no user dimension. With a user dimension, the file's Y resolution is adopted
                    // instead, so no warning is needed.
                    if ((curveManager.DecimalPlacesX != xMLCurve.DecimalPlacesX) ||
                        ((curveManager.DecimalPlacesY != xMLCurve.DecimalPlacesY) && (userCurve.UserDimension == null)))
                    {
                        if (MessageBox.Show(textIncorrectResolutionMessage, textIncorrectResolutionTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                        {
                            return;
                        }
                    }

                    // Runs before the point loop, so the loop compares against the manager's Y
                    // decimals as refreshed by ProcessChange.
                    if (userCurve.UserDimension != null)
                    {
                        userCurve.UserDimension.Dimension = xMLCurve.DimensionY;
                        userCurve.UserDimension.DecimalPlaces = xMLCurve.DecimalPlacesY;
                        InitDimensionAndResolution();
                        ProcessChange();
                    }

                    List<CurvePoint> points = xMLCurve.Points;
                    foreach (CurvePoint point in points)
                    {
                        if (xMLCurve.DecimalPlacesX != curveManager.DecimalPlacesX)
                        {
                            point.X = DecimalsConverter.ConvertUint(xMLCurve.DecimalPlacesX, curveManager.DecimalPlacesX, point.X);
                        }

                        if (xMLCurve.DecimalPlacesY != curveManager.DecimalPlacesY)
                        {
                            // Y is converted as an int and then clamped into the short range:
                            // 40000 becomes 32767, and -40000 or -32768 becomes -32767.
                            int i = DecimalsConverter.ConvertInt(xMLCurve.DecimalPlacesY, curveManager.DecimalPlacesY, (int)point.Y);
                            if (i <= short.MinValue)
                            {
                                point.Y = short.MinValue + 1; //because -32768 is not allowed
                            }
                            else if (i > short.MaxValue)
                            {
                                point.Y = short.MaxValue;
                            }
                            else
                            {
                                point.Y = (short)i;
                            }
                        }
                    }

                    curveManager.ImportPoints(points);
                }
                catch
                {
                    MessageBox.Show(textErrorImportMessage, textErrorImportTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Runs after success, errors and the early returns inside try alike: the
                    // buttons are refreshed and the dialog's folder becomes CurvesDirectory.
                    UpdateButtonStates();
                    CurvesDirectory = Path.GetDirectoryName(curveEditImportFileDialog.FileName);
                }
            }
        }

        private void curveEditToolStripExportPoints_Click(object sender, EventArgs e)
        {
            curveEditExportFileDialog.InitialDirectory = CurvesDirectory;

            if (curveEditExportFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Writes the manager's current points and decimals; the axis names are stored as
                // the X and Y dimensions.
                XMLCurve xMLCurve = new XMLCurve();

                xMLCurve.Name = userCurve.Name;
                xMLCurve.DecimalPlacesX = curveManager.DecimalPlacesX;
                xMLCurve.DecimalPlacesY = curveManager.DecimalPlacesY;
                xMLCurve.DimensionX = curveManager.NameXAxis;
                xMLCurve.DimensionY = curveManager.NameYAxis;
                xMLCurve.Points = curveManager.Points;

                xMLCurve.SaveToXML(curveEditExportFileDialog.FileName);
                CurvesDirectory = Path.GetDirectoryName(curveEditExportFileDialog.FileName);
            }
        }

        /// <summary>
        /// Skips programmatic changes and reselecting the current input. The placeholder maps to
        /// null, which is checked against the fallback limits 0 to 150000.
        /// </summary>
        private void comboBoxLAI_SelectedIndexChanged(object sender, EventArgs e)
        {
            CfgLogicalInput selectedInput = GetSelectedLogicalInput((ComboBox)sender);

            if (initialization || selectedInput == userCurve.LogicalInput)
            {
                return;
            }

            // If the range is declined, the previous item is reselected under the flag so this
            // handler does not run its logic again.
            if (!IsPrimaryDimensionAccepted(selectedInput, userCurve.MinimumX, userCurve.MaximumX))
            {
                initialization = true;
                try
                {
                    SetLogicalIOComboBoxItem(userCurve.LogicalInput);
                }
                finally
                {
                    initialization = false;
                }
                return;
            }

            // Only the first configuration input that uses this curve is asked about. Any answer
            // but Yes restores the selection; Yes resets that input's CurveIndex to 0.
            foreach (CfgInput item in userCurve.Cfg.SubTables.Inputs.Items)
            {
                if (item.UserCurve == userCurve)
                {
                    string v = userTexts.GetText("neqChangeLaiForCurveCaption");
                    if (MessageBox.Show(string.Format(userTexts.GetText("neqChangeLaiForCurve"), item.Name), v, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        initialization = true;
                        try
                        {
                            SetLogicalIOComboBoxItem(userCurve.LogicalInput);
                        }
                        finally
                        {
                            initialization = false;
                        }
                        return;
                    }
                    item.CurveIndex = 0;
                    break;
                }
            }

            // The new input is stored before ProcessChange, so the chart title and the manager see
            // it.
            userCurve.LogicalInput = selectedInput;
            ProcessChange();
            InitDimensionAndResolution();
        }

        /// <summary>
        /// Returns null for the placeholder, for an empty selection or for an item whose LogicalIO
        /// is not a CfgLogicalInput.
        /// </summary>
        private CfgLogicalInput GetSelectedLogicalInput(ComboBox comboBox)
        {
            CfgLogicalInput retVal = null;

            if (comboBox != null)
            {
                LogicalIOComboBoxItem selectedItem = comboBox.SelectedItem as LogicalIOComboBoxItem;
                if (selectedItem != null && selectedItem.LogicalIO is CfgLogicalInput)
                {
                    retVal = selectedItem.LogicalIO as CfgLogicalInput;
                }
            }

            return retVal;
        }

        private void resolutionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (initialization)
            {
                return;
            }

            // The index is the number of decimal places, as built in InitDimensionAndResolution.
            userCurve.UserDimension.DecimalPlaces = (byte)resolutionComboBox.SelectedIndex;
            ProcessChange();
            resolutionComboBox.Focus();
        }

        private void dimensionTextBox_TextChanged(object sender, EventArgs e)
        {
            if (initialization)
            {
                return;
            }

            // Each non-ASCII character becomes '?', for example "m³" becomes "m?". Setting Text
            // moves the caret, so its position is saved and restored. A changed Text raises this
            // handler again with ASCII-only text.
            int i = dimensionTextBox.SelectionStart;
            dimensionTextBox.Text = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(dimensionTextBox.Text));
            dimensionTextBox.SelectionStart = i;

            userCurve.UserDimension.Dimension = dimensionTextBox.Text;
            ProcessChange();
            dimensionTextBox.Focus();
        }

        /// <summary>
        /// The manager recomputes dimension and resolution first, so the texts, grid and chart read
        /// the new values. UpdateTexts also rebuilds the logical-input list and replaces the
        /// userTexts field with the configuration's texts. Only then is the configuration marked
        /// changed.
        /// </summary>
        private void ProcessChange()
        {
            curveManager.UpdateDimensionAndResolution();
            UpdateTexts(userCurve.Cfg.UserTexts);
            InitGrid();
            InitChart();
            curveManager.PopulateAll();
            userCurve.Cfg.Change();
        }

        /// <summary>
        /// Sets loaded first so the setter converts the stored percentage to pixels.
        /// </summary>
        private void NanoCurveEdit_Load(object sender, EventArgs e)
        {
            loaded = true;
            SplitterDistance = splitterDistance;
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Add is enabled below MaxPoints and remove above MinPoints; with MinPoints 2 and two
        /// points, remove is disabled.
        /// </summary>
        protected void UpdateButtonStates()
        {
            curveEditToolStripAddPoint.Enabled = curveManager.Count < curveManager.MaxPoints;
            curveEditContextMenuAddPoint.Enabled = curveManager.Count < curveManager.MaxPoints;
            curveEditToolStripRemovePoint.Enabled = curveManager.Count > curveManager.MinPoints;
            curveEditContextMenuRemovePoint.Enabled = curveManager.Count > curveManager.MinPoints;
        }

        protected void AddNewPoint()
        {
            curveManager.AddNew();
            UpdateButtonStates();
        }

        /// <summary>
        /// Does nothing but refresh the buttons when no grid row is selected. After removal, the
        /// grid's new selection, if any, is passed to the manager's SelectPoint.
        /// </summary>
        protected void RemoveSelectedPoint()
        {
            CurvePoint point = curveGrid1.SelectedPoint;

            if (point != null)
            {
                curveManager.Remove(point);
            }

            point = curveGrid1.SelectedPoint;

            if (point != null)
            {
                curveManager.SelectPoint(point);
            }

            UpdateButtonStates();
        }


        /// <summary>
        /// Both ends are inclusive: with limits 0 to 150000, a range reaching 150000 passes and one
        /// reaching 150001 fails.
        /// </summary>
        private bool VerifyPrimaryDimension(CfgLogicalInput logInput, uint curveMinX, uint curveMaxX)
        {
            uint lowLimit;
            uint HighLimit;

            LogicalInputToPrimaryDimensionLimits(logInput, out lowLimit, out HighLimit);

            if (curveMinX < lowLimit || curveMaxX>HighLimit)//out of logical input dimension
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Out of range, the user decides: only No rejects. The message names the input's combo
        /// item, or is formatted with an empty string if the item is not found.
        /// </summary>
        private bool IsPrimaryDimensionAccepted(CfgLogicalInput logInput, uint curveMinX, uint curveMaxX)
        {
            if (VerifyPrimaryDimension(logInput, curveMinX, curveMaxX))
            {
                return true;
            }

            if (DialogResult.No == MessageBox.Show(string.Format(textPointsOutOfRangeMessage, GetLogicalIOComboBoxItemName(logInput)),
                textPointsOutOfRangeTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
            {
                return false;
            }
            return true;
        }

        private void LogicalInputToPrimaryDimensionLimits(CfgLogicalInput logicalInput, out uint lowLimit, out uint highLimit)
        {
            //use hardcoded values if there is no logical input or no dimension is found for it
            if (logicalInput != null)
            {
                // Looks up by logical code cast to byte together with the configuration's
                // application branch.
                PrimaryDimension primaryDimensionFound = curveManager.PrimaryDimensions.Find((byte)logicalInput.LogicalCode, userCurve.Cfg.Header.ApplicationBranch);
                if (primaryDimensionFound != null)
                {
                    lowLimit = primaryDimensionFound.LowLimit;
                    highLimit = primaryDimensionFound.HighLimit;
                    return;
                }
            }
            lowLimit = 0;
            highLimit = 150000;
        }

        /// <summary>
        /// Linear search by reference. A null argument matches the placeholder, whose LogicalIO is
        /// null. Every item is a LogicalIOComboBoxItem because only InitLogicalAnalogInputs adds
        /// items.
        /// </summary>
        private LogicalIOComboBoxItem FindLogicalIOComboBoxItem(CfgLogicalIO logIO)
        {
            LogicalIOComboBoxItem foundItem = null;
            LogicalIOComboBoxItem itemToCheck;
            foreach (object item in comboBoxLAI.Items)
            {
                itemToCheck = item as LogicalIOComboBoxItem;
                if (itemToCheck.LogicalIO == logIO)
                {
                    foundItem = itemToCheck;
                    break;
                }
            }
            return foundItem;
        }


        /// <summary>
        /// An input not in the list, such as one the manager does not offer, falls back to the
        /// placeholder.
        /// </summary>
        private void SetLogicalIOComboBoxItem(CfgLogicalIO logIO)
        {
            LogicalIOComboBoxItem foundItem = FindLogicalIOComboBoxItem(logIO);

            if (foundItem != null)
            {
                comboBoxLAI.SelectedItem = foundItem;
            }
            else
            {
                comboBoxLAI.SelectedItem = FindLogicalIOComboBoxItem(null);
            }
        }


        private string GetLogicalIOComboBoxItemName(CfgLogicalIO logIO)
        {
            LogicalIOComboBoxItem foundItem = FindLogicalIOComboBoxItem(logIO);

            if (foundItem != null)
            {
                return foundItem.ToString();
            }
            return string.Empty;
        }

        #endregion

        #region IUserTextsHolder Members

        /// <summary>
        /// A null argument only clears the stored texts and leaves every control as it is. The two
        /// filters are set in their own try blocks, so a failed lookup or a filter the dialog
        /// rejects keeps the previous filter.
        /// </summary>
        public void UpdateTexts(UserTextsXml userTexts)
        {
            this.userTexts = userTexts;

            if (userTexts != null)
            {
                try
                {
                    curveEditImportFileDialog.Filter = userTexts.GetText("curveEditImportFileDialogFilter");
                }
                catch { }

                try
                {
                    curveEditExportFileDialog.Filter = userTexts.GetText("curveEditExportFileDialogFilter");
                }
                catch { }

                this.curveEditToolStripAddPoint.Text = userTexts.GetText("curveEditToolStripAddPoint");
                this.curveEditToolStripRemovePoint.Text = userTexts.GetText("curveEditToolStripRemovePoint");
                this.curveEditToolStripImportPoints.Text = userTexts.GetText("curveEditToolStripImportPoints");
                this.curveEditToolStripExportPoints.Text = userTexts.GetText("curveEditToolStripExportPoints");

                // The context menu reuses the toolbar's text keys.
                this.curveEditContextMenuAddPoint.Text = userTexts.GetText("curveEditToolStripAddPoint");
                this.curveEditContextMenuRemovePoint.Text = userTexts.GetText("curveEditToolStripRemovePoint");

                textIncorrectResolutionTitle = userTexts.GetText("curveEditIncorrectResolutionTitle");
                textIncorrectResolutionMessage = userTexts.GetText("curveEditIncorrectResolutionMessage");

                textErrorImportTitle = userTexts.GetText("curveEditErrorImportTitle");
                textErrorImportMessage = userTexts.GetText("curveEditErrorImportMessage");

                textPointsOutOfRangeTitle = userTexts.GetText("curveEditPointsOutOfRangeTitle");
                textPointsOutOfRangeMessage = userTexts.GetText("curveEditPointsOutOfRangeMessage");

                // Rebuilds the list so the placeholder text is refreshed; the curve's input is
                // reselected under the flag.
                InitLogicalAnalogInputs();
                labelLAI.Text = userTexts.GetText("curveEditLabelLAI");

                dimensionLabel.Text = userTexts.GetText("curveEditDimension");
                resolutioinLabel.Text = userTexts.GetText("curveEditResolution");

                bool exists;
                // The template gets the curve name as {0} and the input name as {1}: "{0} - {1}"
                // with a curve A and an input B gives "A - B". A missing template falls back to
                // "{0}", which shows the name alone.
                textChartTitle = userTexts.GetText("curveEditChartTitle", out exists);
                if (!exists)
                {
                    textChartTitle = "{0}";
                }

                string laiName = userTexts.GetText("curveEditLAINotConfigured", out exists);
                if (!exists)
                {
                    laiName = "";
                }
                // An input with code None counts as not configured and keeps the placeholder text.
                if (userCurve.LogicalInput != null && userCurve.LogicalInput.LogicalCode != CfgLogicalInput.LogicalIoCode.None)
                {
                    laiName = userCurve.LogicalInput.Name;
                }
                textChartTitle = string.Format(textChartTitle, userCurve.Name, laiName);

                InitChart();
            }
        }
        #endregion

        #region Context menu handlers

        private void curveEditContextMenuAddPoint_Click(object sender, EventArgs e)
        {
            AddNewPoint();
        }

        private void curveEditContextMenuRemovePoint_Click(object sender, EventArgs e)
        {
            RemoveSelectedPoint();
        }
        #endregion

        /// <summary>
        /// Wraps either a logical input or a fixed placeholder name; ToString supplies the combo
        /// text and the name used in the out-of-range message.
        /// </summary>
        private class LogicalIOComboBoxItem
        {
            private string name;

            public LogicalIOComboBoxItem(CfgLogicalIO logicalIO)
            {
                this.LogicalIO = logicalIO;
            }

            public LogicalIOComboBoxItem(string name)
            {
                this.LogicalIO = null;
                this.name = name;
            }

            public CfgLogicalIO LogicalIO
            {
                get;
                private set;
            }

            public override string ToString()
            {
                if (this.LogicalIO != null)
                {
                    return this.LogicalIO.ToString();
                }
                return this.name;
            }
        }

        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            // Copies the color to the text box, grid and chart. An exception, such as a control
            // refusing a transparent color, skips the remaining assignments; the base color is set
            // first, so it stays.
            set
            {
                try
                {
                    base.BackColor = value;
                    dimensionTextBox.BackColor = value;
                    curveGrid1.BackColor = value;
                    curveChart1.BackColor = value;
                }
                catch { }
            }
        }
    }
}
