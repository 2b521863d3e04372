/*
 * Reads and writes a small set of counter values on a device over a port, showing them in numeric
 * rows whose visibility comes from settings and the device's configuration header. ReadAll must
 * run before WriteAll and UpdateTexts, because it sets which rows are visible, and both of those
 * act only on visible rows. Read and write each open their own connection and always disconnect in
 * a finally block. Visible rows are stacked from the top with no gaps, so hidden rows take no
 * space.
 */
using System.Windows.Forms;
using FenteVo.NanoEdit.Configuration;
using System.Globalization;
using FenteVo.ExternalUserTexts;

namespace FenteVo.NanoEdit.Shared
{
    public partial class HiddenSetpoints : UserControl, IExternalTextsControl
    {
        /// <summary>
        /// Set by UpdateTexts; WriteAll needs it to turn a device error into a message box instead
        /// of rethrowing.
        /// </summary>
        private UserTextsXml _userTexts;

        public HiddenSetpoints()
        {
            InitializeComponent();
        }

        public void ReadAll( uint com )
        {
            // The connection is opened here and closed in the finally block below, even when a
            // read throws.
            DirectArchiveManipulator manipulator = new DirectArchiveManipulator( com, 1 );
            try
            {
                manipulator.Connect();
                // Runs before any read because it also asks the device for its configuration
                // header, and the reads below check the Visible flags it sets.
                InitVisibilityForSetpoints( manipulator );
                byte[] rawData = manipulator.Read( CommunicationObject.RunningHours, CommunicationObjectSize.RunningHours );
                // Running hours is always read; the one decimal matches the control's
                // DecimalPlaces. Assigning a value above the control's Maximum of 9999999.9 makes
                // NumericUpDown throw.
                RunningHoursNumericUpDown.Value = DataParser.ToDecimal( rawData, DataType.Uns32, 1 );
                if ( PowerConsumptionNumericUpDown.Visible )
                {
                    rawData = manipulator.Read( CommunicationObject.PowerConsumption, CommunicationObjectSize.PowerConsumption );
                    PowerConsumptionNumericUpDown.Value = DataParser.ToDecimal( rawData, DataType.Int32, 1 );
                }
                if ( NumberOfStartsNumericUpDown.Visible )
                {
                    rawData = manipulator.Read( CommunicationObject.NumberOfStarts, CommunicationObjectSize.NumberOfStarts );
                    NumberOfStartsNumericUpDown.Value = DataParser.ToDecimal( rawData, DataType.Uns16, 0 );
                }
                if ( APMSerialNumberNumericUpDown.Visible )
                {
                    rawData = manipulator.Read( CommunicationObject.APMSerialNumber, CommunicationObjectSize.APMSerialNumber );
                    APMSerialNumberNumericUpDown.Value = DataParser.ToDecimal( rawData, DataType.Uns32, 0 );
                }
                if ( RealPowerCounterNumericUpDown.Visible )
                {
                    // The real power counter row reads the same communication object as the power
                    // consumption row.
                    rawData = manipulator.Read( CommunicationObject.PowerConsumption, CommunicationObjectSize.PowerConsumption );
                    RealPowerCounterNumericUpDown.Value = DataParser.ToDecimal( rawData, DataType.Int32, 1 );
                }
                if ( ReactivePowerCounterNumericUpDown.Visible )
                {
                    rawData = manipulator.Read( CommunicationObject.ReactivePowerConsumption, CommunicationObjectSize.ReactivePowerConsumption );
                    ReactivePowerCounterNumericUpDown.Value = DataParser.ToDecimal( rawData, DataType.Int32, 1 );
                }
            }
            finally
            {
                manipulator.Disconnect();
            }
        }

        /// <summary>
        /// Row order here fixes the vertical layout: for example, running hours at 10, power
        /// consumption hidden, number of starts at 40, APM serial number at 70.
        /// </summary>
        private void InitVisibilityForSetpoints( DirectArchiveManipulator manipulator )
        {
            SettingsXml settings = SettingsXml.GetInstance();
            int top = 10;                                            //first coordinate for first control
            Initialize( true, ref top, CommunicationObject.RunningHours, RunningHoursLabel, RunningHoursNumericUpDown, RunningHoursDimLabel );
            bool visible = settings.GetValueByNameAsBool( "enableComsuptionHiddenSetpoint" );
            Initialize( visible, ref top, CommunicationObject.PowerConsumption, PowerConsumptionLabel, PowerConsumptionNumericUpDown, PowerConsumptionDimLabel );
            visible = settings.GetValueByNameAsBool( "enableNumberOfStartsHiddenSetpoint" );
            Initialize( visible, ref top, CommunicationObject.NumberOfStarts, NumberOfStartsLabel, NumberOfStartsNumericUpDown );
            visible = settings.GetValueByNameAsBool( "enableAPMSerialNumberHiddenSetpoints" );
            Initialize( visible, ref top, CommunicationObject.APMSerialNumber, APMSerialNumberLabel, APMSerialNumberNumericUpDown );
            CfgHeader header = manipulator.CfgHeader();
            // A null header gives false here, so both Sprinter rows stay hidden.
            visible = header?.ApplicationBranchType == CfgHeader.BranchType.Sprinter;
            Initialize( visible, ref top, CommunicationObject.PowerConsumption, RealPowerCounterLabel, RealPowerCounterNumericUpDown, RealPowerCounterDimLabel );
            Initialize( visible, ref top, CommunicationObject.ReactivePowerConsumption, ReactivePowerCounterLabel, ReactivePowerCounterNumericUpDown, ReactivePowerCounterDimLabel );
        }

        /// <summary>
        /// Moves one row to the current top and shows or hides it; the numeric box sits 2 pixels
        /// higher to line up with the label text. Only a visible row advances top by 30, so hidden
        /// rows take no space.
        /// </summary>
        private void Initialize( bool visible, ref int top, ushort communicationObject, Label label, NumericUpDown numericUpDown, Label dimLabel = null )
        {
            label.Visible = visible;
            label.Top = top;
            numericUpDown.Visible = visible;
            numericUpDown.Top = top - 2;
            if ( dimLabel != null )
            {
                dimLabel.Visible = visible;
                dimLabel.Top = top;
            }
            if ( visible ) top = top + 30;
        }

        /// <summary>
        /// Stores the texts for WriteAll's error dialog. Only rows visible at this point get new
        /// text, so calling it before ReadAll updates only the running hours row.
        /// </summary>
        public void UpdateTexts( UserTextsXml userTexts )
        {
            _userTexts = userTexts;
            SetTexts( CommunicationObject.RunningHours, RunningHoursLabel, RunningHoursDimLabel );
            SetTexts( CommunicationObject.PowerConsumption, PowerConsumptionLabel, PowerConsumptionDimLabel );
            SetTexts( CommunicationObject.NumberOfStarts, NumberOfStartsLabel );
            SetTexts( CommunicationObject.APMSerialNumber, APMSerialNumberLabel );
            SetTexts( CommunicationObject.PowerConsumption, RealPowerCounterLabel, RealPowerCounterDimLabel );
            SetTexts( CommunicationObject.ReactivePowerConsumption, ReactivePowerCounterLabel, ReactivePowerCounterDimLabel );
        }

        private void SetTexts( ushort communicationObject, Label label, Label dimLabel = null )
        {
            if ( label.Visible )
            {
                // Text keys are built from the object number, "co" for the caption and "codim" for
                // the unit.
                label.Text = _userTexts.GetText( "co" + communicationObject );
                if ( dimLabel != null )
                    dimLabel.Text = _userTexts.GetText( "codim" + communicationObject );
            }
        }

        public void WriteAll( uint com )
        {
            // The extra true argument is the only difference from the connection opened in
            // ReadAll.
            DirectArchiveManipulator manipulator = new DirectArchiveManipulator( com, 1, true );
            try
            {
                manipulator.Connect();
                // All writes sit between BeginConfiguration and EndConfiguration; a failed write
                // skips EndConfiguration and goes straight to the catch and the disconnect.
                manipulator.BeginConfiguration();
                // Running hours is always written, as in ReadAll; the other rows are written only
                // when the last ReadAll made them visible.
                byte[] rawData = DataParser.ToRawData( RunningHoursNumericUpDown.Value, DataType.Uns32, 1 );
                manipulator.Write( CommunicationObject.RunningHours, rawData );
                if ( PowerConsumptionNumericUpDown.Visible )
                {
                    rawData = DataParser.ToRawData( PowerConsumptionNumericUpDown.Value, DataType.Int32, 1 );
                    manipulator.Write( CommunicationObject.PowerConsumption, rawData );
                }
                if ( NumberOfStartsNumericUpDown.Visible )
                {
                    rawData = DataParser.ToRawData( NumberOfStartsNumericUpDown.Value, DataType.Uns16, 0 );
                    manipulator.Write( CommunicationObject.NumberOfStarts, rawData );
                }
                if ( APMSerialNumberNumericUpDown.Visible )
                {
                    rawData = DataParser.ToRawData( APMSerialNumberNumericUpDown.Value, DataType.Uns32, 0 );
                    manipulator.Write( CommunicationObject.APMSerialNumber, rawData );
                }
                if ( RealPowerCounterNumericUpDown.Visible )
                {
                    rawData = DataParser.ToRawData( RealPowerCounterNumericUpDown.Value, DataType.Int32, 1 );
                    manipulator.Write( CommunicationObject.PowerConsumption, rawData );
                }
                if ( ReactivePowerCounterNumericUpDown.Visible )
                {
                    rawData = DataParser.ToRawData( ReactivePowerCounterNumericUpDown.Value, DataType.Int32, 1 );
                    manipulator.Write( CommunicationObject.ReactivePowerConsumption, rawData );
                }
                manipulator.EndConfiguration();
            }
            catch ( DirectArchiveManipulator.ManipulatorException ex )
            {
                // Without texts there is no way to build the dialog, so the device error goes up
                // to the caller. Other exception types are never caught here.
                if ( _userTexts == null )
                    throw;
                string text = _userTexts.GetText( ex.ErrorCode );
                string caption = _userTexts.GetText( "neeDialogCaption" );
                string message = _userTexts.GetText( "neeProgrammingFirmware" );
                // The error text is formatted with the error number first, then placed into the
                // firmware programming message.
                MessageBox.Show( string.Format( CultureInfo.InvariantCulture, message, string.Format( CultureInfo.InvariantCulture, text, ex.Number ) ), caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
            finally
            {
                manipulator.Disconnect();
            }
        }
    }
}
