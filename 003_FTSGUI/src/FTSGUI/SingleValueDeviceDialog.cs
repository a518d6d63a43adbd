/*
 * Shows a device's readings in a scrolling panel under a toolbar with Start and Stop buttons. The
 * controller must be passed to SetController before the form loads, because Load hands the panel
 * to the controller and takes the window caption from it. Start and Stop call the controller's
 * acquisition methods and swap which button is visible. Closing the form raises CloseCallback,
 * which lets the owner drop its reference to this dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using FTSGUIController;

namespace FTSGUI
{
	/// <summary>
	/// Dialog to display a set of values with reference to the specific device and its serial properties.
	/// </summary>
	internal class SingleValueDeviceDialog : System.Windows.Forms.Form
	{
        public static int MIN_PLOT_HEIGHT = 100;
        public static int MIN_PLOT_WIDTH = 100;

        private SingleValueDeviceDialogController m_controller;

        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
		public SingleValueDeviceDialog()
		{
			// If building the controls throws, the partly built form is disposed so that the
			// controls created so far are released, and the original exception is rethrown.
			try
			{
				InitializeComponent();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}		

        /// <summary>
        /// occurs when this dialog closed.
        /// </summary>
		[Category("Action")]
        public event System.EventHandler CloseCallback;
        /// <summary>
        /// Raises the CloseCallback event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        protected void raise_CloseCallback(object sender, EventArgs e)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            EventHandler handler = CloseCallback;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Set dialog controller.
        /// </summary>
        public void SetController(SingleValueDeviceDialogController controller)
        {
            m_controller = controller;
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                ((IDisposable)components).Dispose();
            }
        }

        /// <summary>
        /// Notifies listeners that the dialog has been closed.
        /// </summary>
		private void OnFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
            // The form itself is passed as sender, and the FormClosedEventArgs are passed to
            // listeners as plain EventArgs.
            raise_CloseCallback(sender, e);
		}
   
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleValueDeviceDialog));
            this.scrollPanel = new System.Windows.Forms.Panel();
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbStart = new System.Windows.Forms.ToolStripButton();
            this.tsbStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // scrollPanel
            // 
            this.scrollPanel.AutoScroll = true;
            this.scrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scrollPanel.Location = new System.Drawing.Point(0, 0);
            this.scrollPanel.Name = "scrollPanel";
            this.scrollPanel.Size = new System.Drawing.Size(494, 202);
            this.scrollPanel.TabIndex = 0;
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.scrollPanel);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(494, 202);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            this.toolStripContainer.Size = new System.Drawing.Size(494, 265);
            this.toolStripContainer.TabIndex = 1;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolStrip);
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbStop,
            this.tsbStart});
            this.toolStrip.Location = new System.Drawing.Point(3, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(154, 63);
            this.toolStrip.TabIndex = 0;
            // 
            // tsbStart
            // 
            this.tsbStart.AutoSize = false;
            this.tsbStart.Image = ((System.Drawing.Image)(resources.GetObject("tsbStart.Image")));
            this.tsbStart.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbStart.ImageTransparentColor = System.Drawing.Color.Silver;
            this.tsbStart.Name = "tsbStart";
            this.tsbStart.Size = new System.Drawing.Size(60, 60);
            this.tsbStart.Text = "Start";
            this.tsbStart.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbStart.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbStart.Click += new System.EventHandler(this.tsbStart_Click);
            // 
            // tsbStop
            // 
            this.tsbStop.AutoSize = false;
            this.tsbStop.Image = ((System.Drawing.Image)(resources.GetObject("tsbStop.Image")));
            this.tsbStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbStop.ImageTransparentColor = System.Drawing.Color.Silver;
            this.tsbStop.Name = "tsbStop";
            this.tsbStop.Size = new System.Drawing.Size(60, 60);
            this.tsbStop.Text = "Stop";
            this.tsbStop.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.tsbStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbStop.Visible = false;
            this.tsbStop.Click += new System.EventHandler(this.tsbStop_Click);
            // 
            // SingleValueDeviceDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(494, 265);
            this.Controls.Add(this.toolStripContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(425, 257);
            this.Name = "SingleValueDeviceDialog";
            this.Text = "Sensors";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            this.Load += new System.EventHandler(this.SingleValueDeviceDialog_Load);
            this.Resize += new System.EventHandler(this.OnResize);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
        #region Event handling
        private void SingleValueDeviceDialog_Load(object sender, EventArgs e)
        {
            // There is no null check here, so SetController must already have been called by the
            // time the form loads.
            m_controller.RegisterDisplayPanel(scrollPanel);
            this.Text = m_controller.GetWindowCaption();
        }

        private void OnResize(object sender, EventArgs e)
        {
        }
		/// <summary>
		/// Start and Stop take turns in the toolbar, and Stop starts hidden. With no controller,
		/// the click is ignored and the buttons keep their state.
		/// </summary>
		private void tsbStart_Click(object sender, EventArgs e)
		{
            if (m_controller != null)
            {
                m_controller.StartAcquisition();
                tsbStart.Visible = false;
                tsbStop.Visible = true;
            }
		}

		private void tsbStop_Click(object sender, EventArgs e)
		{
            if (m_controller != null)
            {
                m_controller.CancelAcquisition();
                tsbStart.Visible = true;
                tsbStop.Visible = false;
            }
		}
        #endregion

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        override protected void Dispose(bool isDisposing)
		{
			// Components are released first, and the finally block still disposes the base form if
			// that step throws. During finalization, only the base form is disposed.
			if (isDisposing)
			{
				try
				{
                    DisposeComponents();
				}
				finally
				{
					// Call dispose on base class
					base.Dispose(isDisposing);
				}
			}
            else
			    base.Dispose(isDisposing);
		}

		#endregion
		#region Member variables
        /// <summary>
        /// This stays null unless something assigns it, and DisposeComponents skips it in that
        /// case.
        /// </summary>
        private Container components = null;

        private System.Windows.Forms.Panel scrollPanel;
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsbStart;
        private System.Windows.Forms.ToolStripButton tsbStop;
        private System.Windows.Forms.Panel[] displays;
        #endregion
	}
}
