namespace FTSGUI
{
    partial class Form1
    {
        /// <summary>
        /// Builds the main window: the menu, the settings row, the trace labels beside the plot
        /// area, the status bar and the file dialogs. The plot and the secondary plot, the menu and
        /// the settings row are handed in through the Set methods before Setup calls this.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.openSpecFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveDataFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.statusBar = new FTSGUIController.StatusBarController(GlobalData.DeviceManager(), this.AutoSave, this);
            this.graphPanel = new System.Windows.Forms.Panel();
            this.graphAndZoomOutGraphContainer = new System.Windows.Forms.SplitContainer();
            this.graphAndAnalysisAreaContainer = new FTSUserInterface.MainWindow.AnalysisAndDataDisplaySplitter();
            this.traceLabelPanel = new FTSGUI.TraceLabelPanel(m_dataCollection, GlobalData.UserSettings().ScreenDPI);
            this.graphAndTraceLabelPanelContainer = new System.Windows.Forms.Panel();
            this.graphAndZoomOutGraphContainer.Panel1.SuspendLayout();
            this.graphAndZoomOutGraphContainer.Panel2.SuspendLayout();
            this.graphAndZoomOutGraphContainer.SuspendLayout();
            this.graphAndTraceLabelPanelContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // openSpecFileDialog
            //
            this.openSpecFileDialog.Filter = "Spectrum files|*.spf2;*.spf2x;*.csv;*.txt;*.jdx;*.xml|All files|*.*";
            this.openSpecFileDialog.Title = "Load Trace";
            //
            // saveDataFileDialog
            //
            this.saveDataFileDialog.OverwritePrompt = true;
            //
            // graphPanel
            //
            this.graphPanel.Controls.Add(this.display);
            this.graphPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphPanel.Name = "graphPanel";
            this.display.Dock = System.Windows.Forms.DockStyle.Fill;
            this.displayGeneral = this.display;
            //
            // graphAndZoomOutGraphContainer
            //
            this.graphAndZoomOutGraphContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphAndZoomOutGraphContainer.Name = "graphAndZoomOutGraphContainer";
            this.graphAndZoomOutGraphContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.graphAndZoomOutGraphContainer.Panel1.Controls.Add(this.lpZoomOutGraph);
            this.graphAndZoomOutGraphContainer.Panel2.Controls.Add(this.graphPanel);
            this.lpZoomOutGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // graphAndAnalysisAreaContainer
            //
            this.graphAndAnalysisAreaContainer.DisplayArea.Add(this.graphAndZoomOutGraphContainer);
            this.graphAndAnalysisAreaContainer.WindowsFormsComponent.Dock = System.Windows.Forms.DockStyle.Fill;
            //
            // traceLabelPanel
            //
            this.traceLabelPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.traceLabelPanel.Name = "traceLabelPanel";
            this.traceLabelPanel.SetFileIOInterface(this);
            this.traceLabelPanel.SetUserInterface(this);
            this.traceLabelPanel.ChangeTraceLabelNum((uint)GlobalData.UserSettings().trace.Number);
            this.traceLabelPanel.TraceChange += new System.EventHandler<RalleLin.TraceChangeEventArgs>(this.traceCtrl_OnChange);
            this.traceLabelPanel.OnTraceAxisChange += new System.EventHandler<RalleLin.TraceChangeEventArgs>(this.traceCtrl_OnAxisChanged);
            this.traceLabelPanel.OnTraceVisibilityChange += new System.EventHandler<RalleLin.TraceChangeEventArgs>(this.traceCtrl_OnVisibilityChanged);
            this.traceLabelPanel.OnTraceUpdateOptionChange += new System.EventHandler<RalleLin.TraceChangeEventArgs>(this.traceCtrl_OnChangeUpdateMode);
            this.traceLabelPanel.OnTracePropertyChanged += new System.EventHandler<RalleLin.TraceChangeEventArgs>(this.traceCtrl_OnPropertyChange);
            this.traceLabelPanel.OnRequestClearTrace += new System.EventHandler<RalleLin.TraceClearEventArgs>(this.traceCtrl_OnRequestClearTrace);
            this.traceLabelPanel.AddRemoveTrace += new System.EventHandler<FTSUserInterface.MainWindow.TraceBooleanEventArgs>(this.traceCtrl_OnAddRemove);
            this.traceLabelPanel.ResetAllTraces += new System.EventHandler<FTSUserInterface.MainWindow.TraceBooleanEventArgs>(this.traceCtrl_ResetAllTracesWithUserConfirmation);
            this.traceLabelPanel.ClearAllTraces += new System.EventHandler<FTSUserInterface.MainWindow.TraceBooleanEventArgs>(this.traceCtrl_ClearAllTracesWithUserConfirmation);
            this.traceLabelPanel.OnChangeActiveTrace += new System.EventHandler<RalleLin.Data.TraceUpdateEventArgs>(this.m_controller.OnIndexOfActiveTraceChange);
            //
            // graphAndTraceLabelPanelContainer
            //
            this.graphAndTraceLabelPanelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.graphAndTraceLabelPanelContainer.Controls.Add(this.graphAndAnalysisAreaContainer.WindowsFormsComponent);
            this.graphAndTraceLabelPanelContainer.Controls.Add(this.traceLabelPanel);
            this.graphAndTraceLabelPanelContainer.Name = "graphAndTraceLabelPanelContainer";
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1280, 800);
            this.Controls.Add(this.graphAndTraceLabelPanelContainer);
            this.Controls.Add(this.settingsBar.View);
            this.Controls.Add(this.m_mainMenu.m_view);
            this.Controls.Add(this.statusBar.View());
            this.KeyPreview = true;
            this.Name = "Form1";
            this.Text = "DortaLia";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.settingsBar.RegisterDisplay(this.Display);
            this.settingsBar.OnSwitchIntSpecView += new System.EventHandler<RalleLin.DisplayViewChangeEventArgs>(this.OnUserRequestedDisplayViewChange);
            this.graphAndZoomOutGraphContainer.Panel1.ResumeLayout(false);
            this.graphAndZoomOutGraphContainer.Panel2.ResumeLayout(false);
            this.graphAndZoomOutGraphContainer.ResumeLayout(false);
            this.graphAndTraceLabelPanelContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
            //
            // The menu on top, the settings row below it, the plot area from there down to the
            // status bar.
            //
            this.m_mainMenu.m_view.Location = new System.Drawing.Point(0, 0);
            this.m_mainMenu.m_view.Size = new System.Drawing.Size(this.ClientSize.Width, this.m_mainMenu.m_view.tb_MainMenu.Height + this.m_mainMenu.m_view.tb_Instrument.Height);
            this.m_mainMenu.m_view.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            int settingsBarTop = this.m_mainMenu.m_view.Height + 2;
            this.settingsBar.Location = new System.Drawing.Point(0, settingsBarTop);
            this.settingsBar.View.Width = this.ClientSize.Width;
            this.graphAndTraceLabelPanelContainer.Location = new System.Drawing.Point(0, settingsBarTop + this.settingsBar.Height + 2);
            this.graphAndTraceLabelPanelContainer.Size = new System.Drawing.Size(this.ClientSize.Width, this.statusBar.View().Location.Y - this.graphAndTraceLabelPanelContainer.Location.Y);
        }
    }
}
