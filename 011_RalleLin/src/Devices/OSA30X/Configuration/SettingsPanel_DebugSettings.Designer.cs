using System;
using RalleLin.Devices.Configuration;
using RalleLin.Devices.OSA30X;

namespace RalleLin.Devices.OSA30X.Configuration
{
    partial class SettingsPanel_DebugSettings
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbRawInterferogram = new System.Windows.Forms.CheckBox();
            this.labelRawInterferogram = new System.Windows.Forms.Label();
            this.cbRawSpectrum = new System.Windows.Forms.CheckBox();
            this.labelRawSpectrum = new System.Windows.Forms.Label();
            this.cbResampleReference = new System.Windows.Forms.CheckBox();
            this.labelResampleReference = new System.Windows.Forms.Label();
            this.cbDCOffset = new System.Windows.Forms.CheckBox();
            this.cbDCOffsetTemperatureCompensated = new System.Windows.Forms.CheckBox();
            this.cbKeepSaturated = new System.Windows.Forms.CheckBox();
            this.cbOnlyRaw = new System.Windows.Forms.CheckBox();
            this.labelDCOffset = new System.Windows.Forms.Label();
            this.labelDCOffsetTemperatureCompensated = new System.Windows.Forms.Label();
            this.labelKeepSaturated = new System.Windows.Forms.Label();
            this.labelOnlyRaw = new System.Windows.Forms.Label();
            this.cbSkipPiezo = new System.Windows.Forms.CheckBox();
            this.labelSkipPiezo = new System.Windows.Forms.Label();
            this.cbDontThrowAwayStageErrors = new System.Windows.Forms.CheckBox();
            this.labelDontThrowAwayStageErrors = new System.Windows.Forms.Label();
            this.cbAutoGainLogging = new System.Windows.Forms.CheckBox();
            this.labelAutoGainLogging = new System.Windows.Forms.Label();
            this.cbAutoFilterLogging = new System.Windows.Forms.CheckBox();
            this.labelAutoFilterLogging = new System.Windows.Forms.Label();
            this.cbDisableAutoOffset = new System.Windows.Forms.CheckBox();
            this.labelDisableAutoOffset = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbRawInterferogram
            // 
            this.cbRawInterferogram.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbRawInterferogram.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbRawInterferogram.Location = new System.Drawing.Point(138, 90);
            this.cbRawInterferogram.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.cbRawInterferogram.Name = "cbRawInterferogram";
            this.cbRawInterferogram.Size = new System.Drawing.Size(69, 30);
            this.cbRawInterferogram.TabIndex = 6;
            this.cbRawInterferogram.CheckedChanged += new System.EventHandler(this.cbRawInterferogram_CheckedChanged);
            // 
            // labelRawInterferogram
            // 
            this.labelRawInterferogram.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelRawInterferogram.Location = new System.Drawing.Point(215, 90);
            this.labelRawInterferogram.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRawInterferogram.Name = "labelRawInterferogram";
            this.labelRawInterferogram.Size = new System.Drawing.Size(369, 30);
            this.labelRawInterferogram.TabIndex = 5;
            this.labelRawInterferogram.Text = "Raw Interferogram";
            this.labelRawInterferogram.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbRawSpectrum
            // 
            this.cbRawSpectrum.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbRawSpectrum.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbRawSpectrum.Location = new System.Drawing.Point(138, 124);
            this.cbRawSpectrum.Margin = new System.Windows.Forms.Padding(4);
            this.cbRawSpectrum.Name = "cbRawSpectrum";
            this.cbRawSpectrum.Size = new System.Drawing.Size(69, 22);
            this.cbRawSpectrum.TabIndex = 8;
            this.cbRawSpectrum.CheckedChanged += new System.EventHandler(this.CbRawSpectrum_CheckedChanged);
            // 
            // labelRawSpectrum
            // 
            this.labelRawSpectrum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelRawSpectrum.Location = new System.Drawing.Point(215, 120);
            this.labelRawSpectrum.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRawSpectrum.Name = "labelRawSpectrum";
            this.labelRawSpectrum.Size = new System.Drawing.Size(369, 30);
            this.labelRawSpectrum.TabIndex = 7;
            this.labelRawSpectrum.Text = "Raw Spectrum";
            this.labelRawSpectrum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbOnlyRaw
            // 
            this.cbOnlyRaw.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbOnlyRaw.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbOnlyRaw.Location = new System.Drawing.Point(138, 154);
            this.cbOnlyRaw.Margin = new System.Windows.Forms.Padding(4);
            this.cbOnlyRaw.Name = "cbOnlyRaw";
            this.cbOnlyRaw.Size = new System.Drawing.Size(69, 22);
            this.cbOnlyRaw.TabIndex = 10;
            this.cbOnlyRaw.CheckedChanged += new System.EventHandler(this.cbOnlyRaw_CheckedChanged);
            // 
            // labelOnlyRaw
            // 
            this.labelOnlyRaw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelOnlyRaw.Location = new System.Drawing.Point(215, 150);
            this.labelOnlyRaw.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelOnlyRaw.Name = "labelOnlyRaw";
            this.labelOnlyRaw.Size = new System.Drawing.Size(369, 30);
            this.labelOnlyRaw.TabIndex = 9;
            this.labelOnlyRaw.Text = "Only look at the raw data";
            this.labelOnlyRaw.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbResampleReference
            // 
            this.cbResampleReference.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbResampleReference.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbResampleReference.Location = new System.Drawing.Point(138, 184);
            this.cbResampleReference.Margin = new System.Windows.Forms.Padding(4);
            this.cbResampleReference.Name = "cbResampleReference";
            this.cbResampleReference.Size = new System.Drawing.Size(69, 22);
            this.cbResampleReference.TabIndex = 12;
            // 
            // labelResampleReference
            // 
            this.labelResampleReference.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelResampleReference.Location = new System.Drawing.Point(215, 180);
            this.labelResampleReference.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelResampleReference.Name = "labelResampleReference";
            this.labelResampleReference.Size = new System.Drawing.Size(369, 30);
            this.labelResampleReference.TabIndex = 11;
            this.labelResampleReference.Text = "Resample Reference";
            this.labelResampleReference.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbDCOffset
            // 
            this.cbDCOffset.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbDCOffset.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbDCOffset.Location = new System.Drawing.Point(138, 214);
            this.cbDCOffset.Margin = new System.Windows.Forms.Padding(4);
            this.cbDCOffset.Name = "cbDCOffset";
            this.cbDCOffset.Size = new System.Drawing.Size(69, 22);
            this.cbDCOffset.TabIndex = 14;
            // 
            // labelDCOffset
            // 
            this.labelDCOffset.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDCOffset.Location = new System.Drawing.Point(215, 210);
            this.labelDCOffset.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDCOffset.Name = "labelDCOffset";
            this.labelDCOffset.Size = new System.Drawing.Size(369, 30);
            this.labelDCOffset.TabIndex = 13;
            this.labelDCOffset.Text = "Enable DC Offset";
            this.labelDCOffset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbSkipPiezo
            // 
            this.cbSkipPiezo.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbSkipPiezo.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbSkipPiezo.Location = new System.Drawing.Point(138, 244);
            this.cbSkipPiezo.Margin = new System.Windows.Forms.Padding(4);
            this.cbSkipPiezo.Name = "cbSkipPiezo";
            this.cbSkipPiezo.Size = new System.Drawing.Size(69, 22);
            this.cbSkipPiezo.TabIndex = 16;
            // 
            // labelSkipPiezo
            // 
            this.labelSkipPiezo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelSkipPiezo.Location = new System.Drawing.Point(215, 240);
            this.labelSkipPiezo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSkipPiezo.Name = "labelSkipPiezo";
            this.labelSkipPiezo.Size = new System.Drawing.Size(369, 30);
            this.labelSkipPiezo.TabIndex = 15;
            this.labelSkipPiezo.Text = "Don\'t Run Auto Alignment";
            this.labelSkipPiezo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbDontThrowAwayStageErrors
            // 
            this.cbDontThrowAwayStageErrors.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbDontThrowAwayStageErrors.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbDontThrowAwayStageErrors.Location = new System.Drawing.Point(138, 274);
            this.cbDontThrowAwayStageErrors.Margin = new System.Windows.Forms.Padding(4);
            this.cbDontThrowAwayStageErrors.Name = "cbDontThrowAwayStageErrors";
            this.cbDontThrowAwayStageErrors.Size = new System.Drawing.Size(69, 22);
            this.cbDontThrowAwayStageErrors.TabIndex = 18;
            // 
            // labelDontThrowAwayStageErrors
            // 
            this.labelDontThrowAwayStageErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDontThrowAwayStageErrors.Location = new System.Drawing.Point(215, 270);
            this.labelDontThrowAwayStageErrors.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDontThrowAwayStageErrors.Name = "labelDontThrowAwayStageErrors";
            this.labelDontThrowAwayStageErrors.Size = new System.Drawing.Size(369, 30);
            this.labelDontThrowAwayStageErrors.TabIndex = 17;
            this.labelDontThrowAwayStageErrors.Text = "Don\'t throw away interferograms with Stage Errors";
            this.labelDontThrowAwayStageErrors.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbAutoGainLogging
            // 
            this.cbAutoGainLogging.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAutoGainLogging.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbAutoGainLogging.Location = new System.Drawing.Point(138, 304);
            this.cbAutoGainLogging.Margin = new System.Windows.Forms.Padding(4);
            this.cbAutoGainLogging.Name = "cbAutoGainLogging";
            this.cbAutoGainLogging.Size = new System.Drawing.Size(69, 22);
            this.cbAutoGainLogging.TabIndex = 20;
            // 
            // labelAutoGainLogging
            // 
            this.labelAutoGainLogging.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelAutoGainLogging.Location = new System.Drawing.Point(215, 300);
            this.labelAutoGainLogging.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAutoGainLogging.Name = "labelAutoGainLogging";
            this.labelAutoGainLogging.Size = new System.Drawing.Size(369, 30);
            this.labelAutoGainLogging.TabIndex = 19;
            this.labelAutoGainLogging.Text = "Enable logging of AutoGain (very verbose)";
            this.labelAutoGainLogging.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbDCOffsetTemperatureCompensated
            // 
            this.cbDCOffsetTemperatureCompensated.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbDCOffsetTemperatureCompensated.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbDCOffsetTemperatureCompensated.Location = new System.Drawing.Point(138, 334);
            this.cbDCOffsetTemperatureCompensated.Margin = new System.Windows.Forms.Padding(4);
            this.cbDCOffsetTemperatureCompensated.Name = "cbDCOffsetTemperatureCompensated";
            this.cbDCOffsetTemperatureCompensated.Size = new System.Drawing.Size(69, 22);
            this.cbDCOffsetTemperatureCompensated.TabIndex = 22;
            // 
            // labelDCOffsetTemperatureCompensated
            // 
            this.labelDCOffsetTemperatureCompensated.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDCOffsetTemperatureCompensated.Location = new System.Drawing.Point(215, 330);
            this.labelDCOffsetTemperatureCompensated.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDCOffsetTemperatureCompensated.Name = "labelDCOffsetTemperatureCompensated";
            this.labelDCOffsetTemperatureCompensated.Size = new System.Drawing.Size(369, 30);
            this.labelDCOffsetTemperatureCompensated.TabIndex = 21;
            this.labelDCOffsetTemperatureCompensated.Text = "Enable DC Offset compensated for temp and leakage";
            this.labelDCOffsetTemperatureCompensated.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbKeepSaturated
            // 
            this.cbKeepSaturated.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbKeepSaturated.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbKeepSaturated.Location = new System.Drawing.Point(138, 364);
            this.cbKeepSaturated.Margin = new System.Windows.Forms.Padding(4);
            this.cbKeepSaturated.Name = "cbKeepSaturated";
            this.cbKeepSaturated.Size = new System.Drawing.Size(69, 22);
            this.cbKeepSaturated.TabIndex = 24;
            // 
            // labelKeepSaturated
            // 
            this.labelKeepSaturated.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelKeepSaturated.Location = new System.Drawing.Point(215, 360);
            this.labelKeepSaturated.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelKeepSaturated.Name = "labelKeepSaturated";
            this.labelKeepSaturated.Size = new System.Drawing.Size(369, 30);
            this.labelKeepSaturated.TabIndex = 23;
            this.labelKeepSaturated.Text = "Keep Clipped/NonLinear";
            this.labelKeepSaturated.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbDisableAutoOffset
            // 
            this.cbDisableAutoOffset.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbDisableAutoOffset.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbDisableAutoOffset.Location = new System.Drawing.Point(138, 394);
            this.cbDisableAutoOffset.Margin = new System.Windows.Forms.Padding(4);
            this.cbDisableAutoOffset.Name = "cbDisableAutoOffset";
            this.cbDisableAutoOffset.Size = new System.Drawing.Size(69, 22);
            this.cbDisableAutoOffset.TabIndex = 26;
            // 
            // labelDisableAutoOffset
            // 
            this.labelDisableAutoOffset.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDisableAutoOffset.Location = new System.Drawing.Point(215, 390);
            this.labelDisableAutoOffset.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDisableAutoOffset.Name = "labelDisableAutoOffset";
            this.labelDisableAutoOffset.Size = new System.Drawing.Size(369, 30);
            this.labelDisableAutoOffset.TabIndex = 25;
            this.labelDisableAutoOffset.Text = "Disable Auto-Offset";
            this.labelDisableAutoOffset.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbAutoFilterLogging
            // 
            this.cbAutoFilterLogging.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbAutoFilterLogging.Dock = System.Windows.Forms.DockStyle.Right;
            this.cbAutoFilterLogging.Location = new System.Drawing.Point(138, 424);
            this.cbAutoFilterLogging.Margin = new System.Windows.Forms.Padding(4);
            this.cbAutoFilterLogging.Name = "cbAutoFilterLogging";
            this.cbAutoFilterLogging.Size = new System.Drawing.Size(69, 22);
            this.cbAutoFilterLogging.TabIndex = 28;
            // 
            // labelAutoFilterLogging
            // 
            this.labelAutoFilterLogging.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelAutoFilterLogging.Location = new System.Drawing.Point(215, 420);
            this.labelAutoFilterLogging.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAutoFilterLogging.Name = "labelAutoFilterLogging";
            this.labelAutoFilterLogging.Size = new System.Drawing.Size(369, 30);
            this.labelAutoFilterLogging.TabIndex = 27;
            this.labelAutoFilterLogging.Text = "Enable Logging of Auto-Filter";
            this.labelAutoFilterLogging.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 63.63636F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.36364F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 377F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 86F));
            this.tableLayoutPanel1.Controls.Add(this.labelRawInterferogram, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelRawSpectrum, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelOnlyRaw, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelResampleReference, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.labelDCOffset, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.labelSkipPiezo, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelDontThrowAwayStageErrors, 2, 7);
            this.tableLayoutPanel1.Controls.Add(this.labelAutoGainLogging, 2, 8);
            this.tableLayoutPanel1.Controls.Add(this.labelDCOffsetTemperatureCompensated, 2, 9);
            this.tableLayoutPanel1.Controls.Add(this.labelKeepSaturated, 2, 10);
            this.tableLayoutPanel1.Controls.Add(this.labelDisableAutoOffset, 2, 11);
            this.tableLayoutPanel1.Controls.Add(this.labelAutoFilterLogging, 2, 12);
            this.tableLayoutPanel1.Controls.Add(this.cbRawInterferogram, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbRawSpectrum, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.cbOnlyRaw, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.cbResampleReference, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.cbDCOffset, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.cbSkipPiezo, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.cbDontThrowAwayStageErrors, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.cbAutoGainLogging, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.cbDCOffsetTemperatureCompensated, 1, 9);
            this.tableLayoutPanel1.Controls.Add(this.cbKeepSaturated, 1, 10);
            this.tableLayoutPanel1.Controls.Add(this.cbDisableAutoOffset, 1, 11);
            this.tableLayoutPanel1.Controls.Add(this.cbAutoFilterLogging, 1, 12);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 14;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(675, 361);
            this.tableLayoutPanel1.TabIndex = 28;
            // 
            // SettingsPanel_DebugSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SettingsPanel_DebugSettings";
            this.Size = new System.Drawing.Size(676, 361);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.CheckBox cbRawInterferogram;
        private System.Windows.Forms.CheckBox cbRawSpectrum;
        private System.Windows.Forms.CheckBox cbResampleReference;
        private System.Windows.Forms.CheckBox cbDCOffset;
        private System.Windows.Forms.CheckBox cbDCOffsetTemperatureCompensated;
        private System.Windows.Forms.CheckBox cbKeepSaturated;
        private System.Windows.Forms.CheckBox cbOnlyRaw;
        private System.Windows.Forms.CheckBox cbSkipPiezo;
        private System.Windows.Forms.CheckBox cbDontThrowAwayStageErrors;
        private System.Windows.Forms.CheckBox cbAutoGainLogging;
        private System.Windows.Forms.CheckBox cbAutoFilterLogging;
        private System.Windows.Forms.CheckBox cbDisableAutoOffset;
        private System.Windows.Forms.Label labelRawInterferogram;
        private System.Windows.Forms.Label labelRawSpectrum;
        private System.Windows.Forms.Label labelResampleReference;
        private System.Windows.Forms.Label labelDCOffset;
        private System.Windows.Forms.Label labelDCOffsetTemperatureCompensated;
        private System.Windows.Forms.Label labelKeepSaturated;
        private System.Windows.Forms.Label labelOnlyRaw;
        private System.Windows.Forms.Label labelSkipPiezo;
        private System.Windows.Forms.Label labelDontThrowAwayStageErrors;
        private System.Windows.Forms.Label labelAutoGainLogging;
        private System.Windows.Forms.Label labelAutoFilterLogging;
        private System.Windows.Forms.Label labelDisableAutoOffset;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
