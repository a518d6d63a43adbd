/*
 * Shows the state of a long-term measurement from a TimeSeriesController. A timer ticks every 500
 * ms and calls UpdateStatus, which copies the controller's running flag, elapsed time, stream
 * directory and update interval into labels and a button. The m_previous fields keep the last
 * tick's values, so visibility and most label texts change only when a value changes. The button
 * opens the stream directory in Explorer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using FTSGUIController.LongTermTracking;
using System.IO;
using System.Windows.Forms;

namespace FTSGUI
{
    public class LongTermStatusPanel : UserControl
    {
        /// <summary>
        /// Assigned from outside; while it is null, each timer tick leaves the panel as it is.
        /// </summary>
        public TimeSeriesController m_longTermController;
        private Label label_RunningStatus;
        private Label lbl_Stream;
        private Button btn_ViewFile;
        private Label label_UpdateInterval;
        private bool m_wasPreviouslyRunning;
        private string m_previousDirectory;
        private string m_previousUpdateInterval;
        private Timer statusUpdateTimer;
        private IContainer components;

        public LongTermStatusPanel()
        {
            InitializeComponent();
            // Starting as true makes the first tick with a stopped controller count as a change,
            // so the designer text is replaced by "Measurement Stopped".
            m_wasPreviouslyRunning = true;
            m_previousDirectory = null;
            m_previousUpdateInterval = null;
        }

        public void UpdateStatus()
        {
            var longTermController = m_longTermController;
            if (longTermController != null)
            {
                if (longTermController.IsRunning)
                {
                    const string runningStatusFormat = "Measurement Running For {0:S}";
                    label_RunningStatus.Text = string.Format(runningStatusFormat,this.m_longTermController.FormatMeasurementTime());
                }
                else
                {
                    if (m_wasPreviouslyRunning != m_longTermController.IsRunning)
                    {
                        label_RunningStatus.Text = "Measurement Stopped";
                    }
                }

                var currentDirectory = m_longTermController.StreamDirectory;
                // Visibility is changed only when the directory goes from null to set or back.
                // Both controls start hidden, which matches the initial null m_previousDirectory.
                if (null == m_previousDirectory && null != currentDirectory || null != m_previousDirectory && null == currentDirectory)
                {
                    lbl_Stream.Visible = (null != currentDirectory);
                    btn_ViewFile.Visible = (null != currentDirectory);
                }
                
                var currentUpdateInterval = m_longTermController.FormatUpdateInterval();
                if (null == currentUpdateInterval)
                {
                    label_UpdateInterval.Visible = false;
                }
                else
                {
                    label_UpdateInterval.Visible = true;
                    // The text is set only when the interval string differs from the previous
                    // tick's value.
                    if (currentUpdateInterval != m_previousUpdateInterval)
                    {
                        label_UpdateInterval.Text = currentUpdateInterval;
                    }
                }

                // These are stored last, so the next tick compares its values against this tick's.
                m_wasPreviouslyRunning = m_longTermController.IsRunning;
                m_previousDirectory = currentDirectory;
                m_previousUpdateInterval = currentUpdateInterval;
            }
            return;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbl_Stream = new System.Windows.Forms.Label();
            this.btn_ViewFile = new System.Windows.Forms.Button();
            this.label_UpdateInterval = new System.Windows.Forms.Label();
            this.label_RunningStatus = new System.Windows.Forms.Label();
            this.statusUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lbl_Stream
            // 
            this.lbl_Stream.AutoSize = true;
            this.lbl_Stream.Location = new System.Drawing.Point(279, 5);
            this.lbl_Stream.Name = "lbl_Stream";
            this.lbl_Stream.Size = new System.Drawing.Size(100, 13);
            this.lbl_Stream.TabIndex = 2;
            this.lbl_Stream.Text = "Data Streaming: On";
            this.lbl_Stream.Visible = false;
            // 
            // btn_ViewFile
            // 
            this.btn_ViewFile.Location = new System.Drawing.Point(385, 0);
            this.btn_ViewFile.Name = "btn_ViewFile";
            this.btn_ViewFile.Size = new System.Drawing.Size(75, 23);
            this.btn_ViewFile.TabIndex = 3;
            this.btn_ViewFile.Text = "View Directory";
            this.btn_ViewFile.UseVisualStyleBackColor = true;
            this.btn_ViewFile.Visible = false;
            this.btn_ViewFile.Click += new System.EventHandler(this.btn_ViewFile_Click);
            // 
            // label_UpdateInterval
            // 
            this.label_UpdateInterval.AutoSize = true;
            this.label_UpdateInterval.Location = new System.Drawing.Point(4, 31);
            this.label_UpdateInterval.Name = "label_UpdateInterval";
            this.label_UpdateInterval.Size = new System.Drawing.Size(83, 13);
            this.label_UpdateInterval.TabIndex = 4;
            this.label_UpdateInterval.Text = "Update Interval:";
            // 
            // label_RunningStatus
            // 
            this.label_RunningStatus.AutoSize = true;
            this.label_RunningStatus.Location = new System.Drawing.Point(3, 5);
            this.label_RunningStatus.Name = "label_RunningStatus";
            this.label_RunningStatus.Size = new System.Drawing.Size(114, 13);
            this.label_RunningStatus.TabIndex = 5;
            this.label_RunningStatus.Text = "Measurement Running";
            // 
            // statusUpdateTimer
            // 
            this.statusUpdateTimer.Enabled = true;
            this.statusUpdateTimer.Interval = 500;
            this.statusUpdateTimer.Tick += new System.EventHandler(this.statusUpdateTimer_Tick);
            // 
            // LongTermStatusPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label_RunningStatus);
            this.Controls.Add(this.label_UpdateInterval);
            this.Controls.Add(this.btn_ViewFile);
            this.Controls.Add(this.lbl_Stream);
            this.Name = "LongTermStatusPanel";
            this.Size = new System.Drawing.Size(468, 97);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void btn_ViewFile_Click(object sender, EventArgs e)
        {
            var fileName = m_longTermController.StreamDirectory;
            // Nothing happens when there is no stream directory or when the directory is no longer
            // on disk.
            if (null == fileName)
            {
                return;
            }

            var directory = new DirectoryInfo(fileName);
            if (!directory.Exists)
            {
                return;
            }

            try
            {
                // The directory path is passed to Explorer as its argument. A failure to start the
                // process is shown in a dialog instead of being thrown.
                Process.Start("explorer.exe", fileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Failed to open file location: {0:S}, error: {1:S}",
                    fileName, ex.Message), "Failed to open directory",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return;
        }

        private void statusUpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateStatus();
        }
    }
}
