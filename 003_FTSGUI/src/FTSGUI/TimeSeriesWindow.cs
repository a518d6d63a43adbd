using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.Xml.Linq;

using FTSUserInterface.Controls;
using FTSUserInterface.Printing;

using RalleLin;
using RalleLin.LongTermTracking;
using FTSGUIController.LongTermTracking;
using FTSGUIController;

namespace FTSGUI
{
	/// <summary>
	/// Summary description for TimeSeriesWindow.
	/// </summary>
	internal class TimeSeriesWindow : PrintableForm
	{
		/// <summary>
		/// Called when the long-term test ends by itself. It switches the UI into the stopped
		/// state.
		/// </summary>
		public void OnLongTermTestFinished()
		{
			StopCollection();
		}

		#region Output Of Current Window Setting
		/// <summary>
		/// The window width loaded from the stored configuration.
		/// </summary>
		protected int m_preferredWindowWidth;

		/// <summary>
		/// The window height loaded from the stored configuration.
		/// </summary>
		protected int m_preferredWindowHeight;

		/// <summary>
		/// The horizontal window location loaded from the stored configuration.
		/// </summary>
		protected int m_preferredWindowLocationX;

		/// <summary>
		/// The vertical window location loaded from the stored configuration.
		/// </summary>
		protected int m_preferredWindowLocationY;

		/// <summary>
		/// Gets and sets the current configuration of the user interface. This may be stored in a file for later use.
		/// </summary>
		public virtual XElement Configuration
		{
			get
			{
				// The root element name is not read back by the setter. Only the four child
				// elements matter.
				XElement result = new XElement("CurveFitDialogConfiguration");

				result.Add(new XElement("WindowHeight", Height));
				result.Add(new XElement("WindowWidth", Width));
				result.Add(new XElement("LocationX", Location.X));
				result.Add(new XElement("LocationY", Location.Y));

				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// Missing or non-numeric elements leave the earlier preferred value unchanged. A
				// null configuration is ignored.
				if (null != value)
				{
					XElement heightElement = value.Element("WindowHeight");
					if (null != heightElement)
					{
						int height;
						if (Int32.TryParse(heightElement.Value, out height))
						{
							m_preferredWindowHeight = height;
						}
					}
					XElement widthElement = value.Element("WindowWidth");
					if (null != widthElement)
					{
						int width;
						if (Int32.TryParse(widthElement.Value, out width))
						{
							m_preferredWindowWidth = width;
						}
					}
					XElement xElement = value.Element("LocationX");
					if (null != xElement)
					{
						int x;
						if (Int32.TryParse(xElement.Value, out x))
						{
							m_preferredWindowLocationX = x;
						}
					}
					XElement yElement = value.Element("LocationY");
					if (null != yElement)
					{
						int y;
						if (Int32.TryParse(yElement.Value, out y))
						{
							m_preferredWindowLocationY = y;
						}
					}
				}
			}
		}
		#endregion

		#region Public Enumeration
		/// <summary>
		/// The smallest acceptable size to show any curve fit result.
		/// </summary>
		public static int MinimumPlotHeight { get { return 120; } }
		#endregion
		#region Implementation
		#region Controls
		/// <summary>
		/// The toolstrip on the main dialog, to allow quick access to key functions.
		/// </summary>
		private System.Windows.Forms.ToolStrip toolStripMenu;

		/// <summary>
		/// A toggle button to either start or stop collection of new calibration source.
		/// </summary>
		private TouchScreenMenuButton tsbStartStop;

		/// <summary>
		/// A button to save the current results.
		/// </summary>
		private TouchScreenMenuButton tsbSave;

		/// <summary>
		/// A button to clear all collected data.
		/// </summary>
		private TouchScreenMenuButton tsbClear;

		/// <summary>
		/// A button to save the screenshot of the current calibration to file.
		/// </summary>
		private TouchScreenMenuButton tsbSaveImage;

		/// <summary>
		/// A button to print current screenshot of the curve fit dialog.
		/// </summary>
		private TouchScreenMenuButton tsbPrintImage;

		/// <summary>
		/// A button to show or hide the statistic next to each graph.
		/// </summary>
		private TouchScreenMenuButton tsbShowHideStat;

		/// <summary>
		/// Box that displays the current status of measurement.
		/// </summary>
		private LongTermStatusPanel statusPanel;

		/// <summary>
		/// A collapsible panel over the statistics about the line fit.
		/// </summary>
		private CollapsiblePanel cStatusPanel;

		/// <summary>
		/// Contains a list of collapsible panels each containing a fit panel.
		/// </summary>
		private System.Windows.Forms.FlowLayoutPanel collapsiblePanelsLayout;

		/// <summary>
		/// A timer that repeatedly updates the graph to reflect the current state of the scan.
		/// </summary>
		private System.Windows.Forms.Timer windowUpdateTimer;

		/// <summary>
		/// Array of all collapsible panels.
		/// </summary>
		private CollapsiblePanel[] allCollapsiblePanels;

		/// <summary>
		/// Array of all collapsible panels without status panel.
		/// </summary>
		private CollapsiblePanel[] cPanel;

		/// <summary>
		/// A dialog that allows the user to choose the file to save the curve fit to.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog saveFileDialog;

		#endregion

		#region Constructor
		#region Initialization
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Windows form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeSeriesWindow));
			this.toolStripMenu = new System.Windows.Forms.ToolStrip();
			this.tsbStartStop = new FTSUserInterface.Controls.TouchScreenMenuButton();
			this.tsbSave = new FTSUserInterface.Controls.TouchScreenMenuButton();
			this.tsbClear = new FTSUserInterface.Controls.TouchScreenMenuButton();
			this.statusPanel = new FTSGUI.LongTermStatusPanel();
			this.collapsiblePanelsLayout = new System.Windows.Forms.FlowLayoutPanel();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.tsbPrintImage = new FTSUserInterface.Controls.TouchScreenMenuButton();
			this.tsbSaveImage = new FTSUserInterface.Controls.TouchScreenMenuButton();
			this.tsbShowHideStat = new FTSUserInterface.Controls.TouchScreenMenuButton();
			this.windowUpdateTimer = new System.Windows.Forms.Timer();
			this.toolStripMenu.SuspendLayout();
			this.collapsiblePanelsLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripMenu
			// 
			this.toolStripMenu.AutoSize = false;
			this.toolStripMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
			this.toolStripMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbStartStop,
            this.tsbSave,
            this.tsbSaveImage,
            this.tsbPrintImage,
            this.tsbClear,
            this.tsbShowHideStat});
			this.toolStripMenu.Location = new System.Drawing.Point(0, 0);
			this.toolStripMenu.Name = "toolStripMenu";
			this.toolStripMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStripMenu.Size = new System.Drawing.Size(576, 63);
			this.toolStripMenu.TabIndex = 0;
			this.toolStripMenu.Text = "tsMain";
			// 
			// tsbStartStop
			// 
			this.tsbStartStop.Image = ((System.Drawing.Image)(resources.GetObject("tsbStartStop.Image")));
			this.tsbStartStop.ImageTransparentColor = System.Drawing.Color.Silver;
			this.tsbStartStop.Name = "tsbStartStop";
			this.tsbStartStop.Text = "Stop";
			this.tsbStartStop.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.tsbStartStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.tsbStartStop.ToolTipText = "Stop the Currently Running Measurement";
			this.tsbStartStop.Click += new System.EventHandler(this.tsbStartStop_Click);
			// 
			// tsbSave
			// 
			this.tsbSave.Image = ((System.Drawing.Image)(resources.GetObject("tsbSave.Image")));
			this.tsbSave.ImageTransparentColor = System.Drawing.Color.Silver;
			this.tsbSave.Name = "tsbSave";
			this.tsbSave.Text = "Save";
			this.tsbSave.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.tsbSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.tsbSave.ToolTipText = "Save the Collected Data to File";
			this.tsbSave.Enable(false, "the data cannot be saved while the collection is still running.");
			this.tsbSave.Click += new System.EventHandler(this.tsbSave_Click);
			// 
			// tsbClear
			// 
			this.tsbClear.Image = ((System.Drawing.Image)(resources.GetObject("tsbClear.Image")));
			this.tsbClear.ImageTransparentColor = System.Drawing.Color.Silver;
			this.tsbClear.Name = "tsbClear";
			this.tsbClear.Text = "Clear\r\nData";
			this.tsbClear.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.tsbClear.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.tsbClear.ToolTipText = "Clear All Collected Data";
			this.tsbClear.Enable(false, "the data cannot be cleared while the collection is still running.");
			this.tsbClear.Click += new System.EventHandler(this.tsbClear_Click);
			// 
			// collapsiblePanelsLayout
			// 
			this.collapsiblePanelsLayout.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.collapsiblePanelsLayout.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.collapsiblePanelsLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.collapsiblePanelsLayout.Location = new System.Drawing.Point(3, 16);
			this.collapsiblePanelsLayout.Name = "collapsiblePanelsLayout";
			this.collapsiblePanelsLayout.Size = new System.Drawing.Size(600, 163);
			this.collapsiblePanelsLayout.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.collapsiblePanelsLayout.WrapContents = false;
			this.collapsiblePanelsLayout.TabIndex = 12;
			this.collapsiblePanelsLayout.AutoScroll = true;
			// 
			// statusPanel
			// 
			this.statusPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusPanel.Location = new System.Drawing.Point(3, 218);
			this.statusPanel.Name = "statusPanel";
			this.statusPanel.Size = new System.Drawing.Size(89, 24);
			this.statusPanel.TabIndex = 12;
			// 
			// windowUpdateTimer
			// 
			this.windowUpdateTimer.Interval = 200;
			this.windowUpdateTimer.Enabled = true;
			this.windowUpdateTimer.Tick += new System.EventHandler(this.StatusUpdateTick);
			// 
			// tsbPrintImage
			// 
			this.tsbPrintImage.Image = ((System.Drawing.Image)(resources.GetObject("tsbPrintImage.Image")));
			this.tsbPrintImage.ImageTransparentColor = System.Drawing.Color.Silver;
			this.tsbPrintImage.Name = "tsbPrintImage";
			this.tsbPrintImage.Text = "Print\r\nImage";
			this.tsbPrintImage.ToolTipText = "Print the Result of the Long Term Experiment";
			this.tsbPrintImage.Enable(false, "the image cannot be printed while the collection is still running.");
			this.tsbPrintImage.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.tsbPrintImage.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.tsbPrintImage.Click += new System.EventHandler(base.OnUserClicked_PrintForm);
			// 
			// tsbShowHideStat
			// 
			this.tsbShowHideStat.Enabled = true;
			this.tsbShowHideStat.Image = ((System.Drawing.Image)(resources.GetObject("tsbShowHideStat.Image")));
			this.tsbShowHideStat.ImageTransparentColor = System.Drawing.Color.Silver;
			this.tsbShowHideStat.Name = "tsbShowHideStat";
			this.tsbShowHideStat.Text = "Show\r\nStatistics";
			this.tsbShowHideStat.ToolTipText = "Show or Hide the Statistics about the Current Long Term Experiment";
			this.tsbShowHideStat.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.tsbShowHideStat.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.tsbShowHideStat.Click += new System.EventHandler(this.tsbShowHideStat_Clicked);
			// 
			// tsbSaveImage
			// 
			this.tsbSaveImage.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveImage.Image")));
			this.tsbSaveImage.ImageTransparentColor = System.Drawing.Color.Silver;
			this.tsbSaveImage.Name = "tsbSaveImage";
			this.tsbSaveImage.Text = "Save\r\nImage";
			this.tsbSaveImage.ToolTipText = "Save an Image with the Result of the Long Term Experiment to File.";
			this.tsbSaveImage.Enable(false, "the image cannot be saved while the collection is still running.");
			this.tsbSaveImage.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.tsbSaveImage.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.tsbSaveImage.Click += new System.EventHandler(base.OnUserClicked_SaveScreenshot);
			// 
			// TimeSeriesWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(600, 600);
			this.MinimumSize = new System.Drawing.Size(400, 400);
			this.Controls.Add(this.collapsiblePanelsLayout);
			this.Controls.Add(this.toolStripMenu);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TimeSeriesWindow";
			this.Text = "Long Term Measurement";
			this.Load += new System.EventHandler(this.TimeSeriesWindow_Load);
			this.Resize += new System.EventHandler(this.TimeSeriesWindow_Resize);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TimeSeriesWindow_FormClosing);
			this.collapsiblePanelsLayout.ResumeLayout(false);
			this.toolStripMenu.ResumeLayout(false);
			this.toolStripMenu.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Private UI Methods.
		#region Start Stop Collection
		/// <summary>
		/// Event to handle the start and stop button state.
		/// </summary>
		private void tsbStartStop_Click(object sender, EventArgs e)
		{
			if (m_controller.Running)
			{
				StopCollection();
			}
			else
			{
				RestartCollection();
			}
		}
		#endregion
		#region Save to CSV
		/// <summary>
		/// An event to handle the save to CSV button.
		/// </summary>
		private void tsbSave_Click(System.Object sender, System.EventArgs e)
		{
			using (QueryCSVExportOptionsDialog exportOptionsDialog = new QueryCSVExportOptionsDialog())
			{
				saveFileDialog.Filter = "Comma Separated Values|*.csv|All files|*.*";
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// The file name is picked first and the export options second. Cancelling either
				// one aborts the save before anything is written.
				if (exportOptionsDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				try
				{
					// The file is opened with append set to false. Choosing an existing file
					// therefore overwrites it with the collected data.
					using (StreamWriter writer = new StreamWriter(saveFileDialog.FileName, false))
					{
						TextFileOptions options = exportOptionsDialog.Options;
						m_controller.m_longTermTest.WriteToDisk(writer, options);
					}
				}
				catch (IOException saveFailure)
				{
					const string WriteErrorCaption = "Error in Writing";
					MessageBox.Show("Failed to write data to file. Error given was: " + saveFailure.Message, WriteErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		#endregion
		#region Clear Data
		/// <summary>
		/// An event to handle the clear button.
		/// </summary>
		private void tsbClear_Click(System.Object sender, System.EventArgs e)
		{
			if (System.Windows.Forms.DialogResult.Yes == MessageBox.Show("This will clear all collected data. Proceed?", "Delete Data?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
			{
				m_controller.m_longTermTest.ClearData();
				UpdateGraphs();
				// Clearing resets the data, so a run that hit its duration limit can be started
				// again.
				tsbStartStop.Enabled = true;
			}
		}
		#endregion
		#region Show Hide Statistics
		/// <summary>
		/// An event to handle the show/hide button.
		/// </summary>
		private void tsbShowHideStat_Clicked(System.Object sender, System.EventArgs e)
		{
			// This toggles the flag. It takes the current value, turns it into 0 or 1 inverted,
			// and compares that with zero.
			this.m_controller.ShowStatistics = (byte)(this.m_controller.ShowStatistics ? 0 : 1) != 0;
			tsbShowHideStat.Checked = m_controller.ShowStatistics;
		}
		#endregion
		#region Restart UI Measurement
		/// <summary>
		/// Restarts the UI and the measurement.
		/// </summary>
		public void RestartCollection()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeSeriesWindow));
			m_controller.Running = true;

			tsbSave.Enable(false, "the data cannot be saved while the collection is still running.");
			tsbClear.Enable(false, "the data cannot be cleared while the collection is still running.");
			tsbPrintImage.Enable(false, "the image cannot be printed while the collection is still running.");
			tsbSaveImage.Enable(false, "the image cannot be saved while the collection is still running.");

			tsbStartStop.Image = ((System.Drawing.Image)(resources.GetObject("tsbStartStop.Image")));
			tsbStartStop.Text = "Stop";
			tsbStartStop.ToolTipText = "Stop the Currently Running Measurement";
		}
		#endregion
		#region Stop UI Measurement
		/// <summary>
		/// Stops the UI and the current measurement.
		/// </summary>
		public void StopCollection()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeSeriesWindow));
			m_controller.Running = false;

			tsbSave.Enabled = true;
			tsbClear.Enabled = true;
			tsbPrintImage.Enabled = true;
			tsbSaveImage.Enabled = true;
			// After the duration limit is reached, continuing is disabled. Only Clear Data
			// (tsbClear_Click) enables the button again.
			if (m_controller.m_longTermTest.HasReachedDurationLimit)
			{
				tsbStartStop.Enabled = false;
			}

			// This uses the separate "start" resource image, so the button shows a start icon
			// while the run is paused.
			tsbStartStop.Image = ((System.Drawing.Image)(resources.GetObject("start.Image")));
			tsbStartStop.Text = "Continue";
			tsbStartStop.ToolTipText = "Continue the Long Term Measurement";
		}
		#endregion
		#region Update Graphs
		/// <summary>
		/// A method to update all the active graphs.
		/// </summary>
		public void UpdateGraphs()
		{
			if (null != m_controller.m_longTermTest)
			{
				// May be called from UI thread. If not we must post:
				if (!RalleLin.Threading.ThreadUtils.IsUiThread)
				{
					try
					{
						// The graph refresh is posted to the UI thread. BeginInvoke throws once
						// the window handle is gone, which is why the failure is ignored.
						BeginInvoke(new Action(this.UpdateGraphs));
					}
					catch (Exception)
					{
						// Could not start asynchronous thread to update the dialog. Won't bother worrying about it - the UI may be gone.
					}
				}
				else
				{
					// Panel titles are refreshed on every update as well, because GetPanelTitle
					// may change as data arrives.
					for (uint i = 0; i < m_controller.ParameterNum; ++i)
					{
						m_controller.UpdatePanel(i);

						cPanel[i].PanelTitle = m_controller.GetPanelTitle(i);
					}
				}
			}
		}
		#endregion
		#endregion

		#region Private Constructor
		private readonly FTSGUIController.LongTermTracking.TimeSeriesWindowController m_controller;

		/// <summary>
		/// Window showing one panel per parameter of the running long-term test.
		/// </summary>
		public TimeSeriesWindow(ILongTermTest longTermTest, TimeSeriesController longTermController)
		{
			m_controller = new FTSGUIController.LongTermTracking.TimeSeriesWindowController();
			m_controller.m_longTermTest = longTermTest;
			m_controller.m_longTermController = longTermController;
			InitializeComponent();
		}
		#endregion

		#region On Time Series Showing Events
		/// <summary>
		/// An event to capture the timeseries window loading.
		/// </summary>
		private void TimeSeriesWindow_Load(object sender, System.EventArgs e)
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeSeriesWindow));
			this.tsbStartStop.Image = ((System.Drawing.Image)(resources.GetObject("tsbStartStop.Image")));
			int panelCount = (int)m_controller.ParameterNum + 1;

			this.allCollapsiblePanels = new CollapsiblePanel[panelCount];
			this.cPanel = new CollapsiblePanel[m_controller.ParameterNum];

			// The loop uses <= so it runs ParameterNum + 1 times. Slot 0 becomes the status panel
			// and slots 1..ParameterNum hold the plots, so cPanel[i] is always
			// allCollapsiblePanels[i + 1].
			for (uint i = 0; i <= m_controller.ParameterNum; ++i)
			{
				this.allCollapsiblePanels[i] = new CollapsiblePanel();
				this.allCollapsiblePanels[i].SuspendLayout();
				this.allCollapsiblePanels[i].Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
				// Every panel, including the status panel at index 0, gets the height (Height -
				// StatusPanelHeight) / ParameterNum, floored at MinimumPlotHeight. For a 600-pixel
				// window and 3 parameters that is (600 - 75) / 3 = 175. ParameterNum must be at
				// least 1, because zero throws DivideByZeroException here.
				this.allCollapsiblePanels[i].ExpandedHeight = System.Math.Max(TimeSeriesWindow.MinimumPlotHeight, ((this.Height - StatusPanelHeight) / (int)m_controller.ParameterNum));
				this.allCollapsiblePanels[i].Location = new System.Drawing.Point(0, 0);
				this.allCollapsiblePanels[i].Name = "collapsiblePanel" + i;
				this.allCollapsiblePanels[i].TabIndex = 0;
				this.allCollapsiblePanels[i].Parent = this;
				this.allCollapsiblePanels[i].FitToParent = false;
				this.allCollapsiblePanels[i].Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
				this.allCollapsiblePanels[i].Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
				this.allCollapsiblePanels[i].StateChanged += new System.EventHandler(CalculateLayout);
			}

			//Then create the status panel and put it into the collapsiblePanel.
			this.statusPanel.m_longTermController = this.m_controller.m_longTermController;
			this.cStatusPanel = this.allCollapsiblePanels[0];
			this.cStatusPanel.ContentPanel.Controls.Add(this.statusPanel);
			this.cStatusPanel.PanelTitle = "Measurement Status";
			this.cStatusPanel.Location = new System.Drawing.Point(0, 0);
			this.cStatusPanel.ExpandedHeight = StatusPanelHeight;
			this.cStatusPanel.Size = new System.Drawing.Size(this.Width, StatusPanelHeight);
			this.collapsiblePanelsLayout.Controls.Add(this.cStatusPanel);

			m_controller.CreateTimeSeriesPanels();
			for (uint i = 0; i < m_controller.ParameterNum; ++i)
			{
				TimeSeriesPanel newPanel = m_controller.GetTimeSeriesPanel(i);
				//Create a series of fitstatistics panels and add to the current layout.
				this.cPanel[i] = this.allCollapsiblePanels[i + 1];
				cPanel[i].ContentPanel.Controls.Add(newPanel);
				cPanel[i].PanelTitle = m_controller.GetPanelTitle(i);
				cPanel[i].ExpandedHeight = System.Math.Max(TimeSeriesWindow.MinimumPlotHeight, ((this.Height - StatusPanelHeight) / (int)m_controller.ParameterNum));
				cPanel[i].Location = new System.Drawing.Point(0, 0);
				cPanel[i].Size = new System.Drawing.Size(this.Width, System.Math.Max(TimeSeriesWindow.MinimumPlotHeight, ((this.Height - StatusPanelHeight) / (int)m_controller.ParameterNum)));
				this.collapsiblePanelsLayout.Controls.Add(cPanel[i]);
				cPanel[i].ResumeLayout();
			}
			cStatusPanel.ResumeLayout();

			//Asjust the graph height depending on the number of collapsed and uncollpased panels (scrollbars not visiable).
			CalculateLayout();


			//If we loaded the original size and location from preferences, ensure we start out using them. Not done earlier since it will break the autocalculation of graph sizes.
			if (0 != m_preferredWindowHeight)
			{
				// This local shadows the form's Width property, so the assignment below has to go
				// through this.Width.
				int Width = this.m_preferredWindowWidth;
				if (0 != Width)
				{
					this.Width = Width;
					this.Height = this.m_preferredWindowHeight;
					this.Location = new System.Drawing.Point(this.m_preferredWindowLocationX, this.m_preferredWindowLocationY);
				}
			}
		}

		/// <summary>
		/// An event to resize the graphs with the panel.
		/// </summary>
		private void TimeSeriesWindow_Resize(object sender, System.EventArgs e)
		{
			CalculateLayout();
		}

		/// <summary>
		/// An event to stop the timeseries collection of data.
		/// </summary>
		private void TimeSeriesWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Collection is stopped before the test is disposed. The test reference is cleared to
			// null so that UpdateGraphs, which checks it, does nothing afterwards.
			this.StopCollection();

			RalleLin.LongTermTracking.ILongTermTest localLongTermTest = this.m_controller.m_longTermTest;
			if (null != localLongTermTest)
			{
				(localLongTermTest as IDisposable)?.Dispose();

				this.m_controller.m_longTermTest = null;
			}

			if (null != allCollapsiblePanels && allCollapsiblePanels.Length > 0)
			{
				foreach (CollapsiblePanel eachPanel in allCollapsiblePanels)
				{
					// The StateChanged handlers are detached so that collapsing panels during
					// teardown does not run CalculateLayout.
					eachPanel.StateChanged -= CalculateLayout;
				}
			}

			if (null != this.windowUpdateTimer)
			{
				// The timer is stopped and released so StatusUpdateTick cannot fire against the
				// disposed test.
				this.windowUpdateTimer.Stop();
				this.windowUpdateTimer?.Dispose();
				this.windowUpdateTimer = null;
			}

			// Listeners are notified last, after the collection and timer are shut down.
			this.raise_CloseCallback(this, System.EventArgs.Empty);
		}
		#endregion

		#region Event and Method on Layout and Display
		/// <summary>
		/// An event to calculate the new layout of the graphs.
		/// </summary>
		private void CalculateLayout(object sender, System.EventArgs e)
		{
			CalculateLayout();
		}

		/// <summary>
		/// Method to calculate the layout when a collapsible panel has it's state changed, or when 
		/// the window is made larger or smaller. This 'squishes' and 'stretches' the panels uniformly.
		/// </summary>
		private void CalculateLayout()
		{
			// The cStatusPanel check skips Resize events raised before Load has built the panels.
			// Zero sizes, such as a minimized window, are also skipped.
			if ((this.Height != 0) && (this.Width != 0) && this.cStatusPanel != null)
			{
				// Shrink the width by the amount of the AutoScroll bar
				int actualWidth = this.Width - SCROLLBARWIDTH;
				// This is the height available below the layout panel's top edge, minus a fixed
				// 20-pixel margin. The layout panel is docked Fill, so its Y offset accounts for
				// the toolstrip.
				int actualHeight = -20 - collapsiblePanelsLayout.Location.Y + this.Height;
				int statusPanelHeight = cStatusPanel.PanelState == PanelStateOptions.Expanded ? cStatusPanel.ExpandedHeight : cStatusPanel.CollapsedHeight;
				int statusCollapsedHeight = cStatusPanel.CollapsedHeight;
				// This needs cPanel to be non-empty. An empty array throws
				// IndexOutOfRangeException on Length - 1.
				CollapsiblePanel lastPanel = this.cPanel[cPanel.Length - 1];

				SuspendAllLayout();

				//Calculate required Size for all panels
				int expandedPanelNum = this.NumberOfExpanedPanels();
				// Only the last panel gets the extra LASTGRAPHADJUSTMENT height, and only when it
				// is expanded. The loop below therefore stops one short and sizes the last panel
				// on its own.
				int spaceForLastPanel = (lastPanel.PanelState == PanelStateOptions.Expanded) ? LASTGRAPHADJUSTMENT : 0;
				int collapsedPanelNum = this.cPanel.Length - expandedPanelNum;
				// Expanded panels share the height left after the collapsed panels, the last-panel
				// extra, the status panel and PLOTADJUSTMENT, with each floored at
				// MinimumPlotHeight. For example, 600 - 3*20 - 35 - 75 - 20 = 410 over 2 expanded
				// panels gives 205 each. With zero expanded panels the float division gives
				// infinity, the int cast overflows, and the Max picks MinimumPlotHeight.
				int expandedPanelHeight = System.Math.Max((int)(((float)(actualHeight - (collapsedPanelNum * statusCollapsedHeight) - spaceForLastPanel - statusPanelHeight) - PLOTADJUSTMENT) / expandedPanelNum), MinimumPlotHeight);

				//Set overall size
				this.collapsiblePanelsLayout.Size = new System.Drawing.Size(actualWidth, (expandedPanelHeight * expandedPanelNum + statusCollapsedHeight * collapsedPanelNum + spaceForLastPanel + statusPanelHeight) + PLOTADJUSTMENT);

				//Set size for the status panel.
				this.cStatusPanel.Size = new System.Drawing.Size(actualWidth, statusPanelHeight);

				//The size the updates for the collapsing/expanded panels.
				for (int i = 0; i < this.cPanel.Length - 1; ++i)
				{
					if (this.cPanel[i].PanelState == PanelStateOptions.Expanded)
						this.cPanel[i].Size = new System.Drawing.Size(actualWidth, expandedPanelHeight);
					else
						this.cPanel[i].Size = new System.Drawing.Size(actualWidth, statusCollapsedHeight);
				}

				//The size for the last item
				if (lastPanel.PanelState == PanelStateOptions.Expanded)
					lastPanel.Size = new System.Drawing.Size(actualWidth, expandedPanelHeight + spaceForLastPanel);
				else
					lastPanel.Size = new System.Drawing.Size(actualWidth, statusCollapsedHeight);

				ResumeAllLayout();
			}
		}

		/// <summary>
		/// Update the status box (start previous time, start new time and time remaining).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StatusUpdateTick(object sender, System.EventArgs e)
		{
			// This timer runs every 200 ms. It refreshes the status and the graphs even while
			// collection is paused.
			this.statusPanel.Update();

			this.UpdateGraphs();
		}
		#endregion

		#region Additonal helper functions.
		/// <summary>
		/// Get the number of expanded panels.
		/// </summary>
		/// <returns></returns>
		private int NumberOfExpanedPanels()
		{
			int result = 0;
			foreach (CollapsiblePanel lcPanel in this.cPanel)
				if (lcPanel.PanelState == PanelStateOptions.Expanded)
					++result;

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Method to draw the screenshot.
		/// Note that we always call the rendering with A0 size but we print
		/// on a smaller scale such that it can be printed on A4.
		/// </summary>
		protected override Bitmap RenderScreenShotToGraphics(uint width, uint height)
		{
			ScreenshotUtil screenshotUtil = new ScreenshotUtil();

			// This is the total spacing between panels in the screenshot. For 3 parameters it is
			// 3*20 - 20 = 40, clamped at 0.
			int smallestPanelHeight = Math.Max(0, ((int)m_controller.ParameterNum * (LONGTERMPANELADJUSTMENT)) - PLOTADJUSTMENT);
			// The requested height is raised so that each graph gets at least 600 pixels plus
			// spacing and title. For 3 parameters the minimum is 1800 + 40 + 120 = 1960.
			height = Math.Max(height, (m_controller.ParameterNum * 600) + (uint)smallestPanelHeight + (uint)TITLEADJUSTMENT);

			Bitmap bitmap = PrintableForm.CreateBitmap(width, height);

			Graphics graphics = Graphics.FromImage(bitmap);
			screenshotUtil.Clear(graphics, width, height);
			ScreenshotUtil.DrawTitle(graphics, width, TITLEADJUSTMENT);

			//Work out spaceing for the graphs.
			int smallestGraphHeight = (int)(((int)height - smallestPanelHeight - (TITLEADJUSTMENT * 2)) / m_controller.ParameterNum);
			int lgraphWidth = (int)width - SCROLLBARWIDTH;

			using (Pen separatorPen = new Pen(System.Drawing.Color.Black, 1))
			{
				//Write the graph image and divider asif they were on direct on the screen.
				uint panelNum = 0;
				// Each graph starts below the title and moves down by one graph height plus the
				// panel spacing. A separator line is drawn at the top of each graph.
				for (int yPos = TITLEADJUSTMENT; panelNum < m_controller.ParameterNum; yPos += (smallestGraphHeight + LONGTERMPANELADJUSTMENT))
				{
					int graphHeight;
					//Assuming 1 status panel use space otherwise.
					if (panelNum == m_controller.ParameterNum - 1)
						graphHeight = smallestGraphHeight + TITLEADJUSTMENT;
					else
						graphHeight = smallestGraphHeight;

					TimeSeriesPanel thisPanel = m_controller.GetTimeSeriesPanel(panelNum);
					Rectangle surface = new Rectangle(0, yPos, lgraphWidth, graphHeight);
					screenshotUtil.DrawControl(thisPanel, graphics, (RectangleF)surface);
					graphics.DrawLine(separatorPen, 0, yPos, (lgraphWidth + LONGTERMPANELADJUSTMENT), yPos);

					panelNum++;
				}
				GC.KeepAlive(this);
			}
			return bitmap;
		}
		#endregion

		#region Utility For Layout Update
		/// <summary>
		/// A helper function to suspend the layup of each of the panels.
		/// </summary>
		protected void SuspendAllLayout()
		{
			this.toolStripMenu.SuspendLayout();
			this.SuspendLayout();

			// This must only be called after Load, because allCollapsiblePanels is null until
			// then.
			foreach (CollapsiblePanel lPanel in this.allCollapsiblePanels)
				lPanel.SuspendLayout();

			this.collapsiblePanelsLayout.SuspendLayout();
		}

		/// <summary>
		/// A helper function to resume the layout.
		/// </summary>
		protected void ResumeAllLayout()
		{
			toolStripMenu.ResumeLayout(true);
			foreach (CollapsiblePanel lPanel in this.allCollapsiblePanels)
				lPanel.ResumeLayout(true);

			this.collapsiblePanelsLayout.ResumeLayout(true);
			this.ResumeLayout(true);
		}
		#endregion
		
		#region Window Layout Adjustment
		/// <summary>
		/// Width reserved for the vertical scroll bar.
		/// </summary>
		private const int SCROLLBARWIDTH = 40;

		/// <summary>
		/// Extra height given to the last graph when it is expanded.
		/// </summary>
		private const int LASTGRAPHADJUSTMENT = 35;

		/// <summary>
		/// Extra height added to the overall plot area.
		/// </summary>
		private const int PLOTADJUSTMENT = 20;

		/// <summary>
		/// Spacing between the panels in the screenshot.
		/// </summary>
		private const int LONGTERMPANELADJUSTMENT = 20;

		/// <summary>
		/// Height of the title area in the screenshot.
		/// </summary>
		private const int TITLEADJUSTMENT = 120;

		public static int StatusPanelHeight { get { return 75; } }
		#endregion
		#endregion
		#endregion
		#region IDisposable Members
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					try
					{
						base.Dispose(true);
					}
					finally
					{
						// The controller is disposed in a nested finally. This runs even if
						// disposing the components or the base form throws.
						this.m_controller.Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion
		#region Dispose Methods
		private void DisposeComponents()
		{
			if( components != null ) 
				components.Dispose();
		}
		#region CloseCallback
		[Category("Action")]
		public event EventHandler CloseCallback;

		protected void raise_CloseCallback(object sender, EventArgs e)
		{
			if (CloseCallback != null)
				CloseCallback(sender, e);
		}
		#endregion CloseCallback
		#endregion Dispose Methods
	}
}
