/*
 * A WinForms control that shows one toolbar row made of three children of a flow panel: an
 * instrument-list strip, a slot that holds either a placeholder label or a device setup panel, and
 * a strip of drop-downs. The drop-downs choose the view, the x-axis unit, a secondary x-axis,
 * lin/log scaling, the power mode and AC/DC mode. RegisterController must run before anything
 * else, because building the controls reads the controller. Menu clicks forward each choice to the
 * controller. Update asks the controller to refresh the instrument controls and the drop-down
 * states, and PrintDisplay draws a boxed status line for screenshots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using RalleLin;
using System.Diagnostics;


using RalleLin.Threading;
using System.Drawing.Text;
using RalleLin.Plugins;



namespace FTSGUI
{
	/// <summary>
	/// Implementing IPrintableUserControl lets screenshot code draw this row through PrintDisplay
	/// and ask for its placement through GetPosition.
	/// </summary>
	internal class SettingsRow : UserControl, IPrintableUserControl
	{
		// Protected Fields
		protected FTSGUIController.SettingsRowController m_controller;

		// Updates
		public void Update()
		{
			// Off the UI thread the method re-enters itself through Invoke and returns, so the
			// body only ever touches controls on the UI thread. Any exception from Invoke (for
			// instance a disposed control or no window handle yet) is swallowed, and that update
			// is then skipped. This method hides Control.Update, so a call through a Control
			// reference reaches the base method instead.
			if (!ThreadUtils.IsUiThread)
			{
				try { Invoke(new MethodInvoker(Update)); }
				catch (Exception) { }
				return;
			}

			// Instrument settings are refreshed before the display drop-downs.
			Update_InstrumentSettings();

			Update_DisplaySettings();
		}

        #region IPrintableUserControl Members

        public virtual void PrintDisplay(System.Drawing.Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions)
        {
            // Grid-fitted anti-aliased text for the screenshot graphics.
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            // Refreshing first makes the view drop-down text read below match the controller
            // state.
            Update();

            // X coordinate where the next box's text starts. Each box's text is drawn at y=3 and
            // framed by a rectangle that starts 2 px left of the text and 2 px above it, and is 4
            // px larger than the measured size.
            float currentStatusPosition;
            Font bodyFont = new System.Drawing.Font(screenshotOptions.fontFamily, screenshotOptions.mainDisplayFontSize);


            // Display View
            string statusText = this.tsdb_ViewQuickSelect.Text;
            SizeF statusSize;                                                                          // used for measuring only
            // Example: if the text measures 100x15, the frame is drawn at (5,1) with size 104x19,
            // and the next text starts at 100+5+7=112.
            statusSize = g.MeasureString(statusText, bodyFont, new System.Drawing.PointF(7, 3), new System.Drawing.StringFormat(StringFormatFlags.NoClip));
            // Also draw string
            Color fontColor = Color.Black;
            g.DrawString(statusText, bodyFont, new System.Drawing.SolidBrush(fontColor), 7f, 3f);

            Color borderColor = Color.Black;
            float status_line_height = statusSize.Height + 4.0f;
            float status_line_width = statusSize.Width + 4.0f;
            g.DrawRectangle(new System.Drawing.Pen(borderColor), 5, 1, status_line_width, status_line_height);
            // The +7 puts the second frame (drawn at position-2) at 110, one pixel past the first
            // frame's right edge at 109.
            currentStatusPosition = statusSize.Width + 5 + 7;


            // Software version
            FTSUserInterface.VersionInfo versioninfo = new FTSUserInterface.VersionInfo();
            statusText = string.Format("DortaLia ({0:S})", versioninfo.GUIVersion);
            statusSize = g.MeasureString(statusText, bodyFont, new System.Drawing.PointF(currentStatusPosition, 3), new System.Drawing.StringFormat(StringFormatFlags.NoClip));
            // Also draw string
            fontColor = Color.Black;
            g.DrawString(statusText, bodyFont, new System.Drawing.SolidBrush(fontColor), currentStatusPosition, 3f);

            borderColor = Color.Black;
            float software_height = statusSize.Height + 4.0f;
            float software_width = statusSize.Width + 4.0f;
            g.DrawRectangle(new System.Drawing.Pen(borderColor), currentStatusPosition - 2, 1, software_width, software_height);
            // Advancing by width+5 keeps the same 1 px gap. With a second width of 80, its frame
            // ends at 110+84=194, and the third text starts at 197 with its frame at 195.
            currentStatusPosition = statusSize.Width + 5 + currentStatusPosition;



            // Current Settings
            statusText = screenshotOptions.statusBarMessage;
            // The third box shows whatever message the screenshot options carry.
            statusSize = g.MeasureString(statusText, bodyFont, new System.Drawing.PointF(currentStatusPosition, 3), new System.Drawing.StringFormat(StringFormatFlags.NoClip));
            // Also draw string
            fontColor = Color.Black;
            g.DrawString(statusText, bodyFont, new System.Drawing.SolidBrush(fontColor), currentStatusPosition, 3f);

            borderColor = Color.Black;
            float messagebar_height = statusSize.Height + 4.0f;
            float messagebar_width = statusSize.Width + 4.0f;
            g.DrawRectangle(new System.Drawing.Pen(borderColor), currentStatusPosition - 2, 1, messagebar_width, messagebar_height);

            // Keeps this control reachable until drawing is finished. The same call ends each
            // handler below.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the position where the screenshot should be put on the screen.
        /// </summary>
        /// <returns>On error or none a position relative to the base control should be returned (example empty point)</returns>
        public virtual Point GetPosition(Point location, Size size)
        {
            // Location and size are ignored, so the screenshot is always placed at the empty
            // point.
            return Point.Empty;
        }

        #endregion

        // Ctor
        public SettingsRow()
		{

		}

		// Registers Controller and creates the user interface
		public virtual void RegisterController(FTSGUIController.SettingsRowController controller)
		{
			// The controller must be stored before InitializeComponent, which reads ShowRamanUnit
			// and GetInstrumentList from it.
			m_controller = controller;
			InitializeComponent();
		}

		// Sets the device panel
		public void SetSmallDeviceSetupPanel(IDeviceSetupPanel panel)
		{
            // Child index 1 of the flow panel is the slot. With no panel, the placeholder label is
            // put back there unless it already occupies that index.
            if (panel == null)
            {
                instrument_panel = null;
                if (flowLayoutPanel.Controls.Count > 2)
                {
                    if (flowLayoutPanel.Controls[1] != lb_InstrumentPanelLabel)
                    {
                        flowLayoutPanel.Controls.RemoveAt(1);
                        // Add appends at the end, so SetChildIndex moves the label back into the
                        // slot.
                        flowLayoutPanel.Controls.Add(lb_InstrumentPanelLabel);
                        flowLayoutPanel.Controls.SetChildIndex(lb_InstrumentPanelLabel, 1);
                    }
                }
            }
            else
            {
                // Stored even when it is not a Control, so Update_InstrumentSettings still
                // refreshes it.
                instrument_panel = panel;
                var control = panel as Control;
                if (null != control)
                {
                    // Zero spacing, auto size and no docking let the flow panel lay the device
                    // panel out at its natural size.
                    control.Padding = new Padding(0);
                    control.Margin = new Padding(0);
                    control.AutoSize = true;
                    control.Dock = DockStyle.None;

                    if (flowLayoutPanel.Controls.Count > 0)
                    {

                        // Whatever holds the slot (the label or an earlier panel) is replaced by
                        // the new control, which is then moved to index 1.
                        flowLayoutPanel.Controls.RemoveAt(1);

                        flowLayoutPanel.Controls.Add(control);
                        flowLayoutPanel.Controls.SetChildIndex(control, 1);
                    }
                }
            }
		}

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// base.Dispose runs in finally, so base cleanup happens even if disposing the
				// components throws.
				try
				{
					// Clean up managed resources here.
					if (components != null)
						components.Dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
        #endregion




        #region UI Element handling


        #region InstrumentList
        /// <summary>
        /// Each x-unit item carries a Unit object in its Tag for UserChangeXAxisUnit, and each
        /// secondary item carries an int code for SecondaryXAxisUnitChange. The Raman entries are
        /// hidden when the controller says so. The flow panel order is fixed here: instrument list
        /// at 0, label at 1, display settings at 2.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsRow));
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.ts_InstrumentList = new System.Windows.Forms.ToolStrip();
            this.ts_DisplaySettings = new System.Windows.Forms.ToolStrip();
            this.lb_InstrumentPanelLabel = new System.Windows.Forms.Label();

            this.tsdb_ViewQuickSelect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbd_QuickSelectSpecView = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectIntView = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectRawInterferogramView = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectRawSpectrumView = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectOscilloscopeSamplingView = new System.Windows.Forms.ToolStripMenuItem();

            this.tsdb_LinLogQuickSelect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbd_QuickSelectLin = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectLog = new System.Windows.Forms.ToolStripMenuItem();

            this.tsdb_XUnitQuickSelect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbd_QuickSelectX_wavenr = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectX_RamanWavenr = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectX_nmair = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectX_nmvac = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectX_THz = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectX_eV = new System.Windows.Forms.ToolStripMenuItem();

            this.tsdb_SecondaryXUnit = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbd_SecondaryX_off = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_SecondaryX_wavenr = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_SecondaryX_nmair = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_SecondaryX_nmvac = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_SecondaryX_raman = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_SecondaryX_THz = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_SecondaryX_eV = new System.Windows.Forms.ToolStripMenuItem();

            this.tsdb_PowerModeQuickSelect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbd_QuickSelectAbsolutePower = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectPowerDensity = new System.Windows.Forms.ToolStripMenuItem();


            this.tsdb_ElectricCurrentModeQuickSelect = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbd_QuickSelectAC = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbd_QuickSelectDC = new System.Windows.Forms.ToolStripMenuItem();



            this.lb_InstrumentPanelLabel.Name = "InstrumentPanelLabel";
            this.lb_InstrumentPanelLabel.Text = "...";







            //
			// Instrument Quick Change DropDown
			//
            this.tsdb_ViewQuickSelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsdb_ViewQuickSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbd_QuickSelectSpecView,
            this.tsbd_QuickSelectIntView,
            this.tsbd_QuickSelectOscilloscopeSamplingView,
            this.tsbd_QuickSelectRawInterferogramView,
            this.tsbd_QuickSelectRawSpectrumView});

            this.tsdb_ViewQuickSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsdb_ViewQuickSelect.Name = "tsdb_ViewQuickSelect";
            this.tsdb_ViewQuickSelect.Size = new System.Drawing.Size(164, 20);
            this.tsdb_ViewQuickSelect.Text = "Spectrum View";



            this.tsbd_QuickSelectSpecView.Name = "tsbd_QuickSelectSpecView";
            this.tsbd_QuickSelectSpecView.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectSpecView.Text = "Spectrum View";
            this.tsbd_QuickSelectSpecView.Click += new System.EventHandler(this.tsbd_QuickSelectSpecView_Click);

            this.tsbd_QuickSelectIntView.Name = "tsbd_QuickSelectIntView";
            this.tsbd_QuickSelectIntView.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectIntView.Text = "Interferogram View";
            this.tsbd_QuickSelectIntView.Click += new System.EventHandler(this.tsbd_QuickSelectIntView_Click);

            this.tsbd_QuickSelectRawInterferogramView.Name = "tsbd_QuickSelectRawInterferogramView";
            this.tsbd_QuickSelectRawInterferogramView.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectRawInterferogramView.Text = "Raw Interferogram View";
            this.tsbd_QuickSelectRawInterferogramView.Click += new System.EventHandler(this.QuickSelectRawInterferogramView);

            this.tsbd_QuickSelectOscilloscopeSamplingView.Name = "tsbd_QuickSelectOscilloscopeSamplingView";
            this.tsbd_QuickSelectOscilloscopeSamplingView.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectOscilloscopeSamplingView.Text = "Oscilloscope View";
            this.tsbd_QuickSelectOscilloscopeSamplingView.Click += new System.EventHandler(this.QuickSelectOscilloscopeSamplingView);

            this.tsbd_QuickSelectRawSpectrumView.Name = "tsbd_QuickSelectRawSpectrumView";
            this.tsbd_QuickSelectRawSpectrumView.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectRawSpectrumView.Text = "Raw Spectrum View";
            this.tsbd_QuickSelectRawSpectrumView.Click += new System.EventHandler(this.QuickSelectRawSpectrumView);





            //
			// Linear / Logarithmic Scaling Quick Change DropDown
			//
            this.tsdb_LinLogQuickSelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsdb_LinLogQuickSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbd_QuickSelectLin,
            this.tsbd_QuickSelectLog});
            this.tsdb_LinLogQuickSelect.Image = ((System.Drawing.Image)(resources.GetObject("tsdb_LinLogQuickSelect.Image")));
            this.tsdb_LinLogQuickSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsdb_LinLogQuickSelect.Name = "tsdb_LinLogQuickSelect";
            this.tsdb_LinLogQuickSelect.Size = new System.Drawing.Size(164, 20);
            this.tsdb_LinLogQuickSelect.Text = "Lin";
            this.tsdb_LinLogQuickSelect.ToolTipText = "Switch Between Linear and Logarithmic Display on the Vertical Axis";



            this.tsbd_QuickSelectLin.Name = "tsbd_QuickSelectLin";
            this.tsbd_QuickSelectLin.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectLin.Text = "Lin";
            this.tsbd_QuickSelectLin.Click += new System.EventHandler(this.tsbd_QuickSelectLin_Click);

            this.tsbd_QuickSelectLog.Name = "tsbd_QuickSelectLog";
            this.tsbd_QuickSelectLog.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectLog.Text = "Log";
            this.tsbd_QuickSelectLog.Click += new System.EventHandler(this.tsbd_QuickSelectLog_Click);





            //
			// x Axis unit Quick Change DropDown
			//
            this.tsdb_XUnitQuickSelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsdb_XUnitQuickSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbd_QuickSelectX_wavenr,
            this.tsbd_QuickSelectX_RamanWavenr,
            this.tsbd_QuickSelectX_nmair,
            this.tsbd_QuickSelectX_nmvac,
            this.tsbd_QuickSelectX_THz,
            this.tsbd_QuickSelectX_eV});
            this.tsdb_XUnitQuickSelect.Image = ((System.Drawing.Image)(resources.GetObject("tsdb_XUnitQuickSelect.Image")));
            this.tsdb_XUnitQuickSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsdb_XUnitQuickSelect.Name = "tsdb_XUnitQuickSelect";
            this.tsdb_XUnitQuickSelect.Size = new System.Drawing.Size(164, 20);
            this.tsdb_XUnitQuickSelect.Text = "nm";
            this.tsdb_XUnitQuickSelect.ToolTipText = "Switch the Unit on the Horizontal Axis";


            this.tsbd_QuickSelectX_wavenr.Name = "tsbd_QuickSelectX_wavenr";
            this.tsbd_QuickSelectX_wavenr.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectX_wavenr.Text = new Wavenumbers().ToString();
            this.tsbd_QuickSelectX_wavenr.Tag = new Wavenumbers();
            this.tsbd_QuickSelectX_wavenr.Click += new System.EventHandler(this.UserChangeXAxisUnit);

            this.tsbd_QuickSelectX_RamanWavenr.Name = "tsbd_QuickSelectX_RamanWavenr";
            this.tsbd_QuickSelectX_RamanWavenr.Size = new System.Drawing.Size(178, 22);

            if (m_controller.ShowRamanUnit)
            {
                this.tsbd_QuickSelectX_RamanWavenr.Text = new RamanWavenumber().ToString();
            }
            else
            {
                this.tsbd_QuickSelectX_RamanWavenr.Text = ""; 
            }
            this.tsbd_QuickSelectX_RamanWavenr.Tag = new RamanWavenumber();
            this.tsbd_QuickSelectX_RamanWavenr.Click += new System.EventHandler(this.UserChangeXAxisUnit);
            this.tsbd_QuickSelectX_RamanWavenr.Visible = m_controller.ShowRamanUnit;

            this.tsbd_QuickSelectX_nmair.Name = "tsbd_QuickSelectX_nmair";
            this.tsbd_QuickSelectX_nmair.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectX_nmair.Text = "nm(air)";
            this.tsbd_QuickSelectX_nmair.Tag = new NanometersAir();
            this.tsbd_QuickSelectX_nmair.Click += new System.EventHandler(this.UserChangeXAxisUnit);



            this.tsbd_QuickSelectX_nmvac.Name = "tsbd_QuickSelectX_nmvac";
            this.tsbd_QuickSelectX_nmvac.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectX_nmvac.Text = "nm(vac)";
            this.tsbd_QuickSelectX_nmvac.Tag = new NanometersVacuum();
            this.tsbd_QuickSelectX_nmvac.Click += new System.EventHandler(this.UserChangeXAxisUnit);
            

            this.tsbd_QuickSelectX_THz.Name = "tsbd_QuickSelectX_THz";
            this.tsbd_QuickSelectX_THz.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectX_THz.Text = "THz";
            this.tsbd_QuickSelectX_THz.Tag = new TeraHertz();
            this.tsbd_QuickSelectX_THz.Click += new System.EventHandler(this.UserChangeXAxisUnit);

            this.tsbd_QuickSelectX_eV.Name = "tsbd_QuickSelectX_eV";
            this.tsbd_QuickSelectX_eV.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectX_eV.Text = "eV";
            this.tsbd_QuickSelectX_eV.Tag = new ElectronVolts();
            this.tsbd_QuickSelectX_eV.Click += new System.EventHandler(this.UserChangeXAxisUnit);




            //
            // Secondary Unit Quick Change DropDown
            //
            this.tsdb_SecondaryXUnit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsdb_SecondaryXUnit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbd_SecondaryX_off,
            this.tsbd_SecondaryX_wavenr,
            this.tsbd_SecondaryX_raman,
            this.tsbd_SecondaryX_nmair,
            this.tsbd_SecondaryX_nmvac,
            this.tsbd_SecondaryX_THz,
            this.tsbd_SecondaryX_eV});
            this.tsdb_SecondaryXUnit.Name = "tsdb_SecondaryXUnit";
            this.tsdb_SecondaryXUnit.Size = new System.Drawing.Size(164, 20);
            this.tsdb_SecondaryXUnit.Text = "Secondary x-Axis";
            this.tsdb_SecondaryXUnit.ToolTipText = "Enable/Disable Secondary x-axis";


            this.tsbd_SecondaryX_off.Name = "tsbd_SecondaryX_off";
            this.tsbd_SecondaryX_off.Size = new System.Drawing.Size(178, 22);
            this.tsbd_SecondaryX_off.Text = "2nd x-Axis Off"; 
            this.tsbd_SecondaryX_off.Tag = 0; // SecondaryXAxON
            this.tsbd_SecondaryX_off.Click += new System.EventHandler(this.SecondaryXAxisUnitChange);

            this.tsbd_SecondaryX_wavenr.Name = "tsbd_SecondaryX_wavenr";
            this.tsbd_SecondaryX_wavenr.Size = new System.Drawing.Size(178, 22);
            this.tsbd_SecondaryX_wavenr.Text = new Wavenumbers().ToString();
            this.tsbd_SecondaryX_wavenr.Tag = 2; // SecondaryXAxWavenr
            this.tsbd_SecondaryX_wavenr.Click += new System.EventHandler(this.SecondaryXAxisUnitChange);

            this.tsbd_SecondaryX_nmair.Name = "tsbd_SecondaryX_nmair";
            this.tsbd_SecondaryX_nmair.Size = new System.Drawing.Size(178, 22);
            this.tsbd_SecondaryX_nmair.Text = "nm(air)";
            this.tsbd_SecondaryX_nmair.Tag = 5; // SecondaryXAxnmair
            this.tsbd_SecondaryX_nmair.Click += new System.EventHandler(this.SecondaryXAxisUnitChange);

            this.tsbd_SecondaryX_nmvac.Name = "tsbd_SecondaryX_nmvac";
            this.tsbd_SecondaryX_nmvac.Size = new System.Drawing.Size(178, 22);
            this.tsbd_SecondaryX_nmvac.Text = "nm(vac)";
            this.tsbd_SecondaryX_nmvac.Tag = 4; // SecondaryXAxnmvac
            this.tsbd_SecondaryX_nmvac.Click += new System.EventHandler(this.SecondaryXAxisUnitChange);

            this.tsbd_SecondaryX_raman.Name = "tsbd_SecondaryX_raman";
            this.tsbd_SecondaryX_raman.Size = new System.Drawing.Size(178, 22);
            this.tsbd_SecondaryX_raman.Text = new RamanWavenumber().ToString();
            this.tsbd_SecondaryX_raman.Tag = 11; // SecondaryXAxRamanWavenr
            this.tsbd_SecondaryX_raman.Click += new System.EventHandler(this.SecondaryXAxisUnitChange);
            this.tsbd_SecondaryX_raman.Visible = m_controller.ShowRamanUnit;

            this.tsbd_SecondaryX_THz.Name = "tsbd_SecondaryX_THz";
            this.tsbd_SecondaryX_THz.Size = new System.Drawing.Size(178, 22);
            this.tsbd_SecondaryX_THz.Text = "THz";
            this.tsbd_SecondaryX_THz.Tag = 3; // SecondaryXAxTHz
            this.tsbd_SecondaryX_THz.Click += new System.EventHandler(this.SecondaryXAxisUnitChange);

            this.tsbd_SecondaryX_eV.Name = "tsbd_SecondaryX_eV";
            this.tsbd_SecondaryX_eV.Size = new System.Drawing.Size(178, 22);
            this.tsbd_SecondaryX_eV.Text = "eV";
            this.tsbd_SecondaryX_eV.Tag = 6; // SecondaryXAxEV
            this.tsbd_SecondaryX_eV.Click += new System.EventHandler(this.SecondaryXAxisUnitChange);

            //
			// PowerMode Quick Change DropDown
			//
            this.tsdb_PowerModeQuickSelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsdb_PowerModeQuickSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbd_QuickSelectAbsolutePower,
            this.tsbd_QuickSelectPowerDensity});
            this.tsdb_PowerModeQuickSelect.Image = ((System.Drawing.Image)(resources.GetObject("tsdb_PowerModeQuickSelect.Image")));
            this.tsdb_PowerModeQuickSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsdb_PowerModeQuickSelect.Name = "tsdb_PowerModeQuickSelect";
            this.tsdb_PowerModeQuickSelect.Size = new System.Drawing.Size(164, 20);
            this.tsdb_PowerModeQuickSelect.Text = "Absolute Power";
            this.tsdb_PowerModeQuickSelect.ToolTipText = "Switch between Power per Resolution Unit or Power per x-Axis Unit";


            this.tsbd_QuickSelectAbsolutePower.Name = "tsbd_QuickSelectAbsolutePower";
            this.tsbd_QuickSelectAbsolutePower.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectAbsolutePower.Text = "Absolute Power";
            this.tsbd_QuickSelectAbsolutePower.Click += new System.EventHandler(this.tsbd_QuickSelectAbsolutePower_Click);
            this.tsbd_QuickSelectAbsolutePower.ToolTipText = "Work with Power per Resolution Unit";

            this.tsbd_QuickSelectPowerDensity.Name = "tsbd_QuickSelectPowerDensity";
            this.tsbd_QuickSelectPowerDensity.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectPowerDensity.Text = "Power Density";
            this.tsbd_QuickSelectPowerDensity.Click += new System.EventHandler(this.tsbd_QuickSelectPowerDensity_Click);
            this.tsbd_QuickSelectPowerDensity.ToolTipText = "Work with Power per x-Axis Unit";

            //
            // ElectricCurrentMode Quick Change DropDown
            //
            this.tsdb_ElectricCurrentModeQuickSelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsdb_ElectricCurrentModeQuickSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbd_QuickSelectAC,
            this.tsbd_QuickSelectDC});
            this.tsdb_ElectricCurrentModeQuickSelect.Image = ((System.Drawing.Image)(resources.GetObject("tsdb_ElectricCurrentModeQuickSelect.Image")));
            this.tsdb_ElectricCurrentModeQuickSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsdb_ElectricCurrentModeQuickSelect.Name = "tsdb_ElectricCurrentModeQuickSelect";
            this.tsdb_ElectricCurrentModeQuickSelect.Size = new System.Drawing.Size(164, 20);
            this.tsdb_ElectricCurrentModeQuickSelect.Text = "Absolute Power";
            this.tsdb_ElectricCurrentModeQuickSelect.ToolTipText = "Switch between AC and DC mode";


            this.tsbd_QuickSelectAC.Name = "tsbd_QuickSelectAC";
            this.tsbd_QuickSelectAC.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectAC.Text = "AC";
            this.tsbd_QuickSelectAC.Click += new System.EventHandler(this.tsbd_QuickSelectAC_Click);
            this.tsbd_QuickSelectAC.ToolTipText = "";

            this.tsbd_QuickSelectDC.Name = "tsbd_QuickSelectDC";
            this.tsbd_QuickSelectDC.Size = new System.Drawing.Size(178, 22);
            this.tsbd_QuickSelectDC.Text = "DC";
            this.tsbd_QuickSelectDC.Click += new System.EventHandler(this.tsbd_QuickSelectDC_Click);
            this.tsbd_QuickSelectDC.ToolTipText = "";


            // flowLayoutPanel

            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Size = new System.Drawing.Size(1200, 30);
            this.flowLayoutPanel.Controls.Add(this.ts_InstrumentList);
            this.flowLayoutPanel.Controls.Add(this.lb_InstrumentPanelLabel);
            this.flowLayoutPanel.Controls.Add(this.ts_DisplaySettings);
            this.flowLayoutPanel.Controls.SetChildIndex(this.ts_InstrumentList, 0);
            this.flowLayoutPanel.Controls.SetChildIndex(this.lb_InstrumentPanelLabel, 1);
            this.flowLayoutPanel.Controls.SetChildIndex(this.ts_DisplaySettings, 2);
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.Dock = DockStyle.Top;


            //InstrumentList
            this.ts_InstrumentList.Items.AddRange(new ToolStripItem[] {
				m_controller.GetInstrumentList(),
                new ToolStripSeparator()
            });
			this.ts_InstrumentList.RenderMode = ToolStripRenderMode.System;
			this.ts_InstrumentList.GripStyle = ToolStripGripStyle.Hidden;
			this.ts_InstrumentList.Stretch = true;
			this.ts_InstrumentList.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.ts_InstrumentList.Dock = DockStyle.None;
			this.ts_InstrumentList.Name = "InstrumentList";

            this.ts_InstrumentList.AutoSize = true;
            this.ts_InstrumentList.Size = new System.Drawing.Size(200, 30);



            // InstrumentPanelLabel
            this.lb_InstrumentPanelLabel.Padding = new Padding(0);
            this.lb_InstrumentPanelLabel.Margin = new Padding(0);
            this.lb_InstrumentPanelLabel.Size = new System.Drawing.Size(160, 20);
            this.lb_InstrumentPanelLabel.AutoSize = true;
            this.lb_InstrumentPanelLabel.Dock = DockStyle.None;


            //DisplaySettings
            this.ts_DisplaySettings.Items.AddRange(new ToolStripItem[] {
                new ToolStripSeparator(),
                tsdb_ViewQuickSelect,
                this.tsdb_XUnitQuickSelect,
                this.tsdb_SecondaryXUnit,
				this.tsdb_LinLogQuickSelect,
				this.tsdb_PowerModeQuickSelect,
				this.tsdb_ElectricCurrentModeQuickSelect});
			this.ts_DisplaySettings.RenderMode = ToolStripRenderMode.System;
			this.ts_DisplaySettings.GripStyle = ToolStripGripStyle.Hidden;
			this.ts_DisplaySettings.Stretch = true;
			this.ts_DisplaySettings.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.ts_DisplaySettings.Dock = DockStyle.None;
			this.ts_DisplaySettings.Name = "Settings";

            this.ts_DisplaySettings.AutoSize = true;
            this.ts_DisplaySettings.Size = new System.Drawing.Size(900, 30);

            this.Controls.Add(this.flowLayoutPanel);
            GC.KeepAlive(this);
        }



        /// <summary>
        /// Each handler only forwards the choice to the controller. The drop-down captions change
        /// later, when Update runs.
        /// </summary>
        private void tsbd_QuickSelectIntView_Click(object sender, EventArgs e)
        {
            m_controller.SelectInterferogramView();
            GC.KeepAlive(this);
        }



        private void tsbd_QuickSelectSpecView_Click(object sender, EventArgs e)
        {
            m_controller.SelectSpectrumView();
            GC.KeepAlive(this);
        }



        private void QuickSelectRawInterferogramView(object sender, EventArgs e)
        {
            m_controller.SelectRawInterferogramView();
            GC.KeepAlive(this);
        }



        private void QuickSelectOscilloscopeSamplingView(object sender, EventArgs e)
        {
            m_controller.SelectOscilloscopeSamplingView();
            GC.KeepAlive(this);
        }



        private void QuickSelectRawSpectrumView(object sender, EventArgs e)
        {
            m_controller.SelectRawSpectrumView();
            GC.KeepAlive(this);
        }



        private void tsbd_QuickSelectLin_Click(object sender, EventArgs e)
        {
            m_controller.SetDisplayScaling(AxisScaling.Linear);
            GC.KeepAlive(this);
        }



        private void tsbd_QuickSelectLog_Click(object sender, EventArgs e)
        {
            m_controller.SetDisplayScaling(AxisScaling.Log);
            GC.KeepAlive(this);
        }



        private void UserChangeXAxisUnit(object sender, EventArgs e)
        {
            // The Tag holds the Unit assigned in InitializeComponent for every item wired to this
            // handler.
            Unit unit = (sender as ToolStripMenuItem).Tag as Unit;
            m_controller.SetXAxisUnit(unit);
            GC.KeepAlive(this);
        }



        private void SecondaryXAxisUnitChange(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // Picking the item that is already active does nothing. Example: with the code at 0
            // (off), choosing eV stores 6, then refreshes the drop-down and the display.
            if (m_controller.SecondaryXAxis != (int)item.Tag)
            {
                int s = (int)item.Tag;
                m_controller.SecondaryXAxis = s;
                // The drop-down is refreshed before the display update.
                m_controller.UpdateSecondaryXAxisUnitSwitch(tsdb_SecondaryXUnit);
                m_controller.SecondaryXAxisUpdateDisplay();
            }
            GC.KeepAlive(this);
        }



        private void tsbd_QuickSelectAbsolutePower_Click(object sender, EventArgs e)
        {
            m_controller.SetDisplayPowerMode(AxisPowerMode.AbsolutePower);
            GC.KeepAlive(this);
        }



        private void tsbd_QuickSelectPowerDensity_Click(object sender, EventArgs e)
        {
            m_controller.SetDisplayPowerMode(AxisPowerMode.PowerDensity);
            GC.KeepAlive(this);
        }



        private void tsbd_QuickSelectAC_Click(object sender, EventArgs e)
        {
            m_controller.SetDisplayElectricCurrentMode(ElectricCurrentMode.AC);
            GC.KeepAlive(this);
        }



        private void tsbd_QuickSelectDC_Click(object sender, EventArgs e)
        {
            m_controller.SetDisplayElectricCurrentMode(ElectricCurrentMode.DC);
            GC.KeepAlive(this);
        }



        private void Update_DisplaySettings()
        {
            // The controller receives the buttons and items and sets their text and state from its
            // own settings.
            m_controller.UpdateViewSwitch(tsdb_ViewQuickSelect,
                                          tsbd_QuickSelectSpecView,
                                          tsbd_QuickSelectIntView,
                                          tsbd_QuickSelectRawInterferogramView,
                                          tsbd_QuickSelectRawSpectrumView,
                                          tsbd_QuickSelectOscilloscopeSamplingView);
            m_controller.UpdateLinLogSwitch(tsdb_LinLogQuickSelect,
                                            tsbd_QuickSelectLin, tsbd_QuickSelectLog);
            m_controller.UpdateXAxisUnitSwitch(tsdb_XUnitQuickSelect);
            m_controller.UpdateSecondaryXAxisUnitSwitch(tsdb_SecondaryXUnit);
            m_controller.UpdatePowerModeSwitch(tsdb_PowerModeQuickSelect,
                                               tsbd_QuickSelectAbsolutePower, tsbd_QuickSelectPowerDensity);
            m_controller.UpdateElectricCurrentModeSwitch(tsdb_ElectricCurrentModeQuickSelect,
                                                         tsbd_QuickSelectAC, tsbd_QuickSelectDC);
            GC.KeepAlive(this);
        }



        private void Update_InstrumentSettings()
        {
            // The controller refreshes its instrument controls before the device panel is updated.
            m_controller.UpdateInstrumentControls();


            // Only this panel type receives the current display view, and it gets it before its
            // own refresh.
            var instr_30X_panel = instrument_panel as RalleLin.Devices.OSA30X.Configuration.OSASmallDeviceSetupPanel;
            if (instr_30X_panel != null)
            {

                instr_30X_panel.DisplayedView = m_controller.GetDisplayView();

            }

            


            // The value is null when no device panel has been set.
            instrument_panel?.Update();

            GC.KeepAlive(this);
        }

        #endregion
        #region private fields
        private IContainer components;
		/// <summary>
		/// The device panel currently assigned. When it is a Control, it sits in slot 1 of the flow
		/// panel.
		/// </summary>
		private IDeviceSetupPanel instrument_panel = null;
        private FlowLayoutPanel flowLayoutPanel;
        private ToolStrip ts_InstrumentList;
        private ToolStrip ts_ChannelList;
        private ToolStrip ts_SelectedChannelsList;
        private ToolStrip ts_DisplaySettings;
		private Label lb_InstrumentPanelLabel;








        /// <summary>
        /// Its Text is read by PrintDisplay as the first status box.
        /// </summary>
        private ToolStripDropDownButton tsdb_ViewQuickSelect;
        private ToolStripMenuItem tsbd_QuickSelectSpecView;
        private ToolStripMenuItem tsbd_QuickSelectIntView;
        private ToolStripMenuItem tsbd_QuickSelectRawInterferogramView;
        private ToolStripMenuItem tsbd_QuickSelectOscilloscopeSamplingView;
        private ToolStripMenuItem tsbd_QuickSelectRawSpectrumView;
        private ToolStripDropDownButton tsdb_LinLogQuickSelect;
        private ToolStripMenuItem tsbd_QuickSelectLin;
        private ToolStripMenuItem tsbd_QuickSelectLog;
        private ToolStripDropDownButton tsdb_XUnitQuickSelect;
        private ToolStripMenuItem tsbd_QuickSelectX_wavenr;
        private ToolStripMenuItem tsbd_QuickSelectX_RamanWavenr;
        private ToolStripMenuItem tsbd_QuickSelectX_nmair;
        private ToolStripMenuItem tsbd_QuickSelectX_nmvac;
        private ToolStripMenuItem tsbd_QuickSelectX_THz;
        private ToolStripMenuItem tsbd_QuickSelectX_eV;
        private ToolStripDropDownButton tsdb_SecondaryXUnit;
        private ToolStripMenuItem tsbd_SecondaryX_off;
        private ToolStripMenuItem tsbd_SecondaryX_wavenr;
        private ToolStripMenuItem tsbd_SecondaryX_nmair;
        private ToolStripMenuItem tsbd_SecondaryX_nmvac;
        private ToolStripMenuItem tsbd_SecondaryX_raman;
        private ToolStripMenuItem tsbd_SecondaryX_THz;
        private ToolStripMenuItem tsbd_SecondaryX_eV;
        private ToolStripDropDownButton tsdb_PowerModeQuickSelect;
        private ToolStripMenuItem tsbd_QuickSelectAbsolutePower;
        private ToolStripMenuItem tsbd_QuickSelectPowerDensity;
        private ToolStripDropDownButton tsdb_ElectricCurrentModeQuickSelect;
        private ToolStripMenuItem tsbd_QuickSelectAC;
        private ToolStripMenuItem tsbd_QuickSelectDC;
        #endregion
        #endregion


    }
}
