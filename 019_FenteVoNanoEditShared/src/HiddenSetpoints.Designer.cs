namespace FenteVo.NanoEdit.Shared
{
    partial class HiddenSetpoints
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.RunningHoursLabel = new System.Windows.Forms.Label();
            this.RunningHoursNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.RunningHoursDimLabel = new System.Windows.Forms.Label();
            this.PowerConsumptionLabel = new System.Windows.Forms.Label();
            this.NumberOfStartsLabel = new System.Windows.Forms.Label();
            this.APMSerialNumberLabel = new System.Windows.Forms.Label();
            this.PowerConsumptionDimLabel = new System.Windows.Forms.Label();
            this.PowerConsumptionNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.NumberOfStartsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.APMSerialNumberNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.RealPowerCounterNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.RealPowerCounterDimLabel = new System.Windows.Forms.Label();
            this.RealPowerCounterLabel = new System.Windows.Forms.Label();
            this.ReactivePowerCounterNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.ReactivePowerCounterDimLabel = new System.Windows.Forms.Label();
            this.ReactivePowerCounterLabel = new System.Windows.Forms.Label();
            ( (System.ComponentModel.ISupportInitialize)( this.RunningHoursNumericUpDown ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.PowerConsumptionNumericUpDown ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.NumberOfStartsNumericUpDown ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.APMSerialNumberNumericUpDown ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.RealPowerCounterNumericUpDown ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.ReactivePowerCounterNumericUpDown ) ).BeginInit();
            this.SuspendLayout();
            // 
            // RunningHoursLabel
            // 
            this.RunningHoursLabel.Location = new System.Drawing.Point( 4, 9 );
            this.RunningHoursLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.RunningHoursLabel.Name = "RunningHoursLabel";
            this.RunningHoursLabel.Size = new System.Drawing.Size( 175, 22 );
            this.RunningHoursLabel.TabIndex = 0;
            this.RunningHoursLabel.Text = "Running hours";
            this.RunningHoursLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // RunningHoursNumericUpDown
            // 
            this.RunningHoursNumericUpDown.DecimalPlaces = 1;
            this.RunningHoursNumericUpDown.Increment = new decimal( new int[] {
            1,
            0,
            0,
            65536} );
            this.RunningHoursNumericUpDown.Location = new System.Drawing.Point( 187, 7 );
            this.RunningHoursNumericUpDown.Margin = new System.Windows.Forms.Padding( 4 );
            this.RunningHoursNumericUpDown.Maximum = new decimal( new int[] {
            99999999,
            0,
            0,
            65536} );
            this.RunningHoursNumericUpDown.Name = "RunningHoursNumericUpDown";
            this.RunningHoursNumericUpDown.Size = new System.Drawing.Size( 160, 22 );
            this.RunningHoursNumericUpDown.TabIndex = 1;
            // 
            // RunningHoursDimLabel
            // 
            this.RunningHoursDimLabel.AutoSize = true;
            this.RunningHoursDimLabel.Location = new System.Drawing.Point( 355, 9 );
            this.RunningHoursDimLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.RunningHoursDimLabel.Name = "RunningHoursDimLabel";
            this.RunningHoursDimLabel.Size = new System.Drawing.Size( 16, 17 );
            this.RunningHoursDimLabel.TabIndex = 2;
            this.RunningHoursDimLabel.Text = "h";
            // 
            // PowerConsumptionLabel
            // 
            this.PowerConsumptionLabel.AutoSize = true;
            this.PowerConsumptionLabel.Location = new System.Drawing.Point( 48, 41 );
            this.PowerConsumptionLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.PowerConsumptionLabel.Name = "PowerConsumptionLabel";
            this.PowerConsumptionLabel.Size = new System.Drawing.Size( 131, 17 );
            this.PowerConsumptionLabel.TabIndex = 3;
            this.PowerConsumptionLabel.Text = "Power consumption";
            this.PowerConsumptionLabel.Visible = false;
            // 
            // NumberOfStartsLabel
            // 
            this.NumberOfStartsLabel.AutoSize = true;
            this.NumberOfStartsLabel.Location = new System.Drawing.Point( 66, 73 );
            this.NumberOfStartsLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.NumberOfStartsLabel.Name = "NumberOfStartsLabel";
            this.NumberOfStartsLabel.Size = new System.Drawing.Size( 113, 17 );
            this.NumberOfStartsLabel.TabIndex = 4;
            this.NumberOfStartsLabel.Text = "Number of starts";
            this.NumberOfStartsLabel.Visible = false;
            // 
            // APMSerialNumberLabel
            // 
            this.APMSerialNumberLabel.AutoSize = true;
            this.APMSerialNumberLabel.Location = new System.Drawing.Point( 48, 105 );
            this.APMSerialNumberLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.APMSerialNumberLabel.Name = "APMSerialNumberLabel";
            this.APMSerialNumberLabel.Size = new System.Drawing.Size( 131, 17 );
            this.APMSerialNumberLabel.TabIndex = 5;
            this.APMSerialNumberLabel.Text = "APM Serial Number";
            this.APMSerialNumberLabel.Visible = false;
            // 
            // PowerConsumptionDimLabel
            // 
            this.PowerConsumptionDimLabel.AutoSize = true;
            this.PowerConsumptionDimLabel.Location = new System.Drawing.Point( 355, 41 );
            this.PowerConsumptionDimLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.PowerConsumptionDimLabel.Name = "PowerConsumptionDimLabel";
            this.PowerConsumptionDimLabel.Size = new System.Drawing.Size( 36, 17 );
            this.PowerConsumptionDimLabel.TabIndex = 6;
            this.PowerConsumptionDimLabel.Text = "kWh";
            this.PowerConsumptionDimLabel.Visible = false;
            // 
            // PowerConsumptionNumericUpDown
            // 
            this.PowerConsumptionNumericUpDown.DecimalPlaces = 1;
            this.PowerConsumptionNumericUpDown.Increment = new decimal( new int[] {
            1,
            0,
            0,
            65536} );
            this.PowerConsumptionNumericUpDown.Location = new System.Drawing.Point( 187, 39 );
            this.PowerConsumptionNumericUpDown.Margin = new System.Windows.Forms.Padding( 4 );
            this.PowerConsumptionNumericUpDown.Maximum = new decimal( new int[] {
            99999999,
            0,
            0,
            65536} );
            this.PowerConsumptionNumericUpDown.Name = "PowerConsumptionNumericUpDown";
            this.PowerConsumptionNumericUpDown.Size = new System.Drawing.Size( 160, 22 );
            this.PowerConsumptionNumericUpDown.TabIndex = 8;
            this.PowerConsumptionNumericUpDown.Visible = false;
            // 
            // NumberOfStartsNumericUpDown
            // 
            this.NumberOfStartsNumericUpDown.Location = new System.Drawing.Point( 187, 71 );
            this.NumberOfStartsNumericUpDown.Margin = new System.Windows.Forms.Padding( 4 );
            this.NumberOfStartsNumericUpDown.Maximum = new decimal( new int[] {
            65535,
            0,
            0,
            0} );
            this.NumberOfStartsNumericUpDown.Name = "NumberOfStartsNumericUpDown";
            this.NumberOfStartsNumericUpDown.Size = new System.Drawing.Size( 160, 22 );
            this.NumberOfStartsNumericUpDown.TabIndex = 9;
            this.NumberOfStartsNumericUpDown.Visible = false;
            // 
            // APMSerialNumberNumericUpDown
            // 
            this.APMSerialNumberNumericUpDown.Location = new System.Drawing.Point( 187, 103 );
            this.APMSerialNumberNumericUpDown.Margin = new System.Windows.Forms.Padding( 4 );
            this.APMSerialNumberNumericUpDown.Maximum = new decimal( new int[] {
            99999999,
            0,
            0,
            0} );
            this.APMSerialNumberNumericUpDown.Name = "APMSerialNumberNumericUpDown";
            this.APMSerialNumberNumericUpDown.Size = new System.Drawing.Size( 160, 22 );
            this.APMSerialNumberNumericUpDown.TabIndex = 10;
            this.APMSerialNumberNumericUpDown.Visible = false;
            // 
            // RealPowerCounterNumericUpDown
            // 
            this.RealPowerCounterNumericUpDown.DecimalPlaces = 1;
            this.RealPowerCounterNumericUpDown.Increment = new decimal( new int[] {
            1,
            0,
            0,
            65536} );
            this.RealPowerCounterNumericUpDown.Location = new System.Drawing.Point( 187, 133 );
            this.RealPowerCounterNumericUpDown.Margin = new System.Windows.Forms.Padding( 4 );
            this.RealPowerCounterNumericUpDown.Maximum = new decimal( new int[] {
            99999999,
            0,
            0,
            65536} );
            this.RealPowerCounterNumericUpDown.Name = "RealPowerCounterNumericUpDown";
            this.RealPowerCounterNumericUpDown.Size = new System.Drawing.Size( 160, 22 );
            this.RealPowerCounterNumericUpDown.TabIndex = 13;
            this.RealPowerCounterNumericUpDown.Visible = false;
            // 
            // RealPowerCounterDimLabel
            // 
            this.RealPowerCounterDimLabel.AutoSize = true;
            this.RealPowerCounterDimLabel.Location = new System.Drawing.Point( 355, 135 );
            this.RealPowerCounterDimLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.RealPowerCounterDimLabel.Name = "RealPowerCounterDimLabel";
            this.RealPowerCounterDimLabel.Size = new System.Drawing.Size( 36, 17 );
            this.RealPowerCounterDimLabel.TabIndex = 12;
            this.RealPowerCounterDimLabel.Text = "kWh";
            this.RealPowerCounterDimLabel.Visible = false;
            // 
            // RealPowerCounterLabel
            // 
            this.RealPowerCounterLabel.AutoSize = true;
            this.RealPowerCounterLabel.Location = new System.Drawing.Point( 45, 135 );
            this.RealPowerCounterLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.RealPowerCounterLabel.Name = "RealPowerCounterLabel";
            this.RealPowerCounterLabel.Size = new System.Drawing.Size( 134, 17 );
            this.RealPowerCounterLabel.TabIndex = 11;
            this.RealPowerCounterLabel.Text = "Real Power Counter";
            this.RealPowerCounterLabel.Visible = false;
            // 
            // ReactivePowerCounterNumericUpDown
            // 
            this.ReactivePowerCounterNumericUpDown.DecimalPlaces = 1;
            this.ReactivePowerCounterNumericUpDown.Increment = new decimal( new int[] {
            1,
            0,
            0,
            65536} );
            this.ReactivePowerCounterNumericUpDown.Location = new System.Drawing.Point( 187, 163 );
            this.ReactivePowerCounterNumericUpDown.Margin = new System.Windows.Forms.Padding( 4 );
            this.ReactivePowerCounterNumericUpDown.Maximum = new decimal( new int[] {
            99999999,
            0,
            0,
            65536} );
            this.ReactivePowerCounterNumericUpDown.Name = "ReactivePowerCounterNumericUpDown";
            this.ReactivePowerCounterNumericUpDown.Size = new System.Drawing.Size( 160, 22 );
            this.ReactivePowerCounterNumericUpDown.TabIndex = 16;
            this.ReactivePowerCounterNumericUpDown.Visible = false;
            // 
            // ReactivePowerCounterDimLabel
            // 
            this.ReactivePowerCounterDimLabel.AutoSize = true;
            this.ReactivePowerCounterDimLabel.Location = new System.Drawing.Point( 355, 165 );
            this.ReactivePowerCounterDimLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.ReactivePowerCounterDimLabel.Name = "ReactivePowerCounterDimLabel";
            this.ReactivePowerCounterDimLabel.Size = new System.Drawing.Size( 46, 17 );
            this.ReactivePowerCounterDimLabel.TabIndex = 15;
            this.ReactivePowerCounterDimLabel.Text = "kVArh";
            this.ReactivePowerCounterDimLabel.Visible = false;
            // 
            // ReactivePowerCounterLabel
            // 
            this.ReactivePowerCounterLabel.AutoSize = true;
            this.ReactivePowerCounterLabel.Location = new System.Drawing.Point( 19, 165 );
            this.ReactivePowerCounterLabel.Margin = new System.Windows.Forms.Padding( 4, 0, 4, 0 );
            this.ReactivePowerCounterLabel.Name = "ReactivePowerCounterLabel";
            this.ReactivePowerCounterLabel.Size = new System.Drawing.Size( 160, 17 );
            this.ReactivePowerCounterLabel.TabIndex = 14;
            this.ReactivePowerCounterLabel.Text = "Reactive Power Counter";
            this.ReactivePowerCounterLabel.Visible = false;
            // 
            // HiddenSetpoints
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 8F, 16F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.ReactivePowerCounterNumericUpDown );
            this.Controls.Add( this.ReactivePowerCounterDimLabel );
            this.Controls.Add( this.ReactivePowerCounterLabel );
            this.Controls.Add( this.RealPowerCounterNumericUpDown );
            this.Controls.Add( this.RealPowerCounterDimLabel );
            this.Controls.Add( this.RealPowerCounterLabel );
            this.Controls.Add( this.APMSerialNumberNumericUpDown );
            this.Controls.Add( this.NumberOfStartsNumericUpDown );
            this.Controls.Add( this.PowerConsumptionNumericUpDown );
            this.Controls.Add( this.PowerConsumptionDimLabel );
            this.Controls.Add( this.APMSerialNumberLabel );
            this.Controls.Add( this.NumberOfStartsLabel );
            this.Controls.Add( this.PowerConsumptionLabel );
            this.Controls.Add( this.RunningHoursDimLabel );
            this.Controls.Add( this.RunningHoursNumericUpDown );
            this.Controls.Add( this.RunningHoursLabel );
            this.Margin = new System.Windows.Forms.Padding( 4 );
            this.Name = "HiddenSetpoints";
            this.Size = new System.Drawing.Size( 765, 231 );
            ( (System.ComponentModel.ISupportInitialize)( this.RunningHoursNumericUpDown ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.PowerConsumptionNumericUpDown ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.NumberOfStartsNumericUpDown ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.APMSerialNumberNumericUpDown ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.RealPowerCounterNumericUpDown ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.ReactivePowerCounterNumericUpDown ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label RunningHoursLabel;
        private System.Windows.Forms.NumericUpDown RunningHoursNumericUpDown;
        private System.Windows.Forms.Label RunningHoursDimLabel;
        private System.Windows.Forms.Label PowerConsumptionLabel;
        private System.Windows.Forms.Label NumberOfStartsLabel;
        private System.Windows.Forms.Label APMSerialNumberLabel;
        private System.Windows.Forms.Label PowerConsumptionDimLabel;
        private System.Windows.Forms.NumericUpDown PowerConsumptionNumericUpDown;
        private System.Windows.Forms.NumericUpDown NumberOfStartsNumericUpDown;
        private System.Windows.Forms.NumericUpDown APMSerialNumberNumericUpDown;
        private System.Windows.Forms.NumericUpDown RealPowerCounterNumericUpDown;
        private System.Windows.Forms.Label RealPowerCounterDimLabel;
        private System.Windows.Forms.Label RealPowerCounterLabel;
        private System.Windows.Forms.NumericUpDown ReactivePowerCounterNumericUpDown;
        private System.Windows.Forms.Label ReactivePowerCounterDimLabel;
        private System.Windows.Forms.Label ReactivePowerCounterLabel;
    }
}
