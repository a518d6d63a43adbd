/*
 * Hosts a line plot with four axes (left and right y, bottom x and a secondary x) and keeps each
 * axis' label strip and slider in step with the plot's visible range. Zoom and scroll changes come
 * in from the plot, the sliders, the axis dialogs or the markers. They are recorded per axis in
 * m_displaySettings, then pushed back out through UpdateXSlider and UpdateYAxis, which map value
 * ranges onto a 0 to SliderResolution slider scale, and change events tell the host. Subclasses
 * supply the data handling through the abstract members. Five views each save and restore their
 * own display settings and marker setups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace DataPlot
{
    public abstract partial class GeneralDataPlot : UserControl, IZoomableControl, RalleLin.IPrintableUserControl
	{
		public static int AXIS_MIN = 0;
		public static int AXIS_MAX = 1;
		/// <summary>
		/// Vertical line markers placed at x positions; CreateNewLineMarkerCollection wires slots 0
		/// and 1 to the OnSetLineMarker handlers.
		/// </summary>
		public LineMarkerCollection m_lineMarker;
		/// <summary>
		/// Horizontal level markers; each holds a value for the left axis (Value1) and one for the
		/// right axis (Value2).
		/// </summary>
		public LevelMarkerCollection m_levelMarker;
		/// <summary>
		/// Per-axis full range, zoom range, zoom limits and tick-mark settings, indexed by
		/// PlotAxis. LoadSettingsOfView replaces this object when the view changes, so do not keep
		/// references to it across a view switch.
		/// </summary>
		public DisplaySettings m_displaySettings;
		private bool m_freezeEmptyGraph;

		/// <summary>
		/// The plot that owns the data and the visible ranges; most properties below forward
		/// straight to it, and a few cast it to LinePlotControl.
		/// </summary>
		protected LinePlot.GeneralLinePlot m_graph;

		/// <summary>
		/// Each Axis bundles a unit, a show flag, a label strip (display) and a scroll slider.
		/// </summary>
		protected Axis leftAxis;

		protected Axis rightAxis;

		protected Axis bottomAxis;

		protected Axis secondaryXAxis;

		/// <summary>
		/// Number of grid divisions on x; the plot itself receives this value minus one (see
		/// SetGridDensity).
		/// </summary>
		protected uint m_gridDensityX;

		protected uint m_gridDensityY;

		protected bool m_DisplayDivisionStringX;

		protected bool m_DisplayDivisionStringY;

		/// <summary>
		/// Span of every slider scale: value ranges are mapped onto 0..1000.
		/// </summary>
		protected static float SliderResolution = 1000f;

		/// <summary>
		/// Index into m_viewSettings of the view currently shown.
		/// </summary>
		protected ushort m_curView;

		protected Container components;

		/// <summary>
		/// Unit code last written to each vertical axis label, two slots indexed by the axis cast
		/// to int; -1 means no label has been written yet, so the first UpdateYAxisUnit relabels.
		/// </summary>
		private int[] m_lastUpdatedYAxisUnit;

		/// <summary>
		/// Unit code of the x axis at the last label update; a change forces normalized y labels to
		/// be rebuilt, because their text includes the x unit.
		/// </summary>
		private int m_lastUpdatedXAxisUnit;

		/// <summary>
		/// Unit code chosen for the secondary x axis; 0 hides the axis.
		/// </summary>
		private int m_secondaryXAxisChoice;

		/// <summary>
		/// Saved settings per view, one slot per view from GetNumberOfAvailableViews; slots start
		/// null and are created on demand.
		/// </summary>
		private ViewSettings[] m_viewSettings;

		/// <summary>
		/// The wait overlay while it is shown, otherwise null.
		/// </summary>
		private PictureBox m_pictureOverlay;

		/// <summary>
		/// Left slider thumb positions last applied by UpdateYAxis, used to skip redundant SetThumb
		/// calls. They are static, so every instance of the control shares them.
		/// </summary>
		private static double s_lastLeftThumbLow;

		private static double s_lastLeftThumbHigh;

		public bool FreezeEmptyGraph
		{
			get
			{
				return this.m_freezeEmptyGraph;
			}
			set
			{
				this.m_freezeEmptyGraph = value;
			}
		}

		/// <summary>
		/// The raise_ helpers below copy each event's delegate into a local before the null check,
		/// so a handler removed between the check and the call cannot cause a null call.
		/// </summary>
		[Category("Action")]
		public event HorizontalScaleChangeHandle HorizontalChanged;

		[Category("Action")]
		public event VerticalScaleChangeHandle VerticalChanged;

		[Description("called when one of the vertical bars has moved")]
		[Category("Action")]
		public event MarkerValueChanged VerticalBarChanged;

		[Category("Action")]
		[Description("called when one of the horizontal bars has moved")]
		public event MarkerValueChanged HorizontalBarChanged;

		[Description("Called when the horizontal grid density has changed")]
		[Category("Action")]
		public event HorizontalScaleChangeHandle HorizontalGridDensityChanged;

		[Category("Action")]
		[Description("Called when the vertical grid density has changed")]
		public event HorizontalScaleChangeHandle VerticalGridDensityChanged;

		[Category("Action")]
		[Description("Called when the tick mark settings has changed on the horizontal axis")]
		public event HorizontalScaleChangeHandle HorizontalTickPropertyChanged;

		[Description("Called when the tick mark settings has changed on the vertical axis")]
		[Category("Action")]
		public event HorizontalScaleChangeHandle VerticalTickPropertyChanged;

		[Category("Action")]
		public event KeyPressedEventHandler ProcessPressedKey;

		protected void raise_HorizontalChanged()
		{
			HorizontalScaleChangeHandle handler = HorizontalChanged;
			if (handler != null)
			{
				handler();
			}
		}

		protected void raise_VerticalChanged(RalleLin.PlotAxis axis)
		{
			VerticalScaleChangeHandle handler = VerticalChanged;
			if (handler != null)
			{
				handler(axis);
			}
		}

		protected void raise_VerticalBarChanged(uint idx)
		{
			MarkerValueChanged handler = VerticalBarChanged;
			if (handler != null)
			{
				handler(idx);
			}
		}

		protected void raise_HorizontalBarChanged(uint idx)
		{
			MarkerValueChanged handler = HorizontalBarChanged;
			if (handler != null)
			{
				handler(idx);
			}
		}

		protected void raise_HorizontalGridDensityChanged()
		{
			HorizontalScaleChangeHandle handler = HorizontalGridDensityChanged;
			if (handler != null)
			{
				handler();
			}
		}

		protected void raise_VerticalGridDensityChanged()
		{
			HorizontalScaleChangeHandle handler = VerticalGridDensityChanged;
			if (handler != null)
			{
				handler();
			}
		}

		protected void raise_HorizontalTickPropertyChanged()
		{
			HorizontalScaleChangeHandle handler = HorizontalTickPropertyChanged;
			if (handler != null)
			{
				handler();
			}
		}

		protected void raise_VerticalTickPropertyChanged()
		{
			HorizontalScaleChangeHandle handler = VerticalTickPropertyChanged;
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>
		/// The message is passed by reference, so handlers work on the caller's Message itself.
		/// </summary>
		protected void raise_ProcessPressedKey(ref Message msg, Keys keyData)
		{
			KeyPressedEventHandler handler = ProcessPressedKey;
			if (handler != null)
			{
				handler(ref msg, keyData);
			}
		}

		/// <summary>
		/// Public entry points that let code outside the class raise the marker events.
		/// </summary>
		public void OnVerticalBarChanged(uint idx)
		{
			this.raise_VerticalBarChanged(idx);
		}

		public void OnHorizontalBarChanged(uint idx)
		{
			this.raise_HorizontalBarChanged(idx);
		}

		/// <summary>
		/// Builds the rectangle with X and Y at the visible minimums and width and height as the
		/// visible spans, so Top is the y minimum and Bottom the y maximum. Example: y 2..8 gives
		/// Y=2, Height=6, Bottom=8. SetZoomArea reads the rectangle the same way. The
		/// GC.KeepAlive(this) calls throughout only keep the control reachable up to that point and
		/// do not change any result.
		/// </summary>
		public virtual RectangleF get_ZoomArea(RalleLin.PlotAxis axis)
		{
			float height = (float)(this.m_graph.MaxY((uint)axis) - this.m_graph.MinY((uint)axis));
			float width = (float)(this.m_graph.MaxX() - this.m_graph.MinX());
			float y = (float)this.m_graph.MinY((uint)axis);
			RectangleF result = new RectangleF((float)this.m_graph.MinX(), y, width, height);
			GC.KeepAlive(this);
			return result;
		}

		public virtual void set_ZoomArea(RalleLin.PlotAxis axis, RectangleF Value)
		{
			SetZoomArea(Value, axis);
		}

		public virtual void set_FullDisplayArea(RalleLin.PlotAxis axis, RectangleF Value)
		{
			SetFullDisplayArea(Value, axis);
		}

		[Description("Unit for the x-axis")]
		[Category("Display")]
		public RalleLin.Unit XAxisUnit
		{
			get
			{
				return bottomAxis.unit;
			}
			// Stores the result of value.Copy() rather than the caller's instance, and refreshes
			// the x labels only when Equals reports a different unit.
			set
			{
				if (!bottomAxis.unit.Equals(value))
				{
					bottomAxis.unit = value.Copy();
					UpdateXAxisUnit();
				}
			}
		}

		public RalleLin.Unit get_YAxisUnit(RalleLin.PlotAxis axis)
		{
			return DisplayedAxis(axis).unit;
		}

		/// <summary>
		/// Unlike XAxisUnit there is no equality check here; UpdateYAxisUnit itself skips axes
		/// whose cached unit code already matches. An axis not handled by DisplayedAxis throws
		/// ArgumentException.
		/// </summary>
		public void set_YAxisUnit(RalleLin.PlotAxis axis, RalleLin.Unit Value)
		{
			DisplayedAxis(axis).unit = Value.Copy();
			UpdateYAxisUnit();
		}

		[Category("Display")]
		[Description("True if we should show the secondary y-axis")]
		public bool ShowSecondaryY
		{
			get
			{
				bool show = rightAxis.show;
				GC.KeepAlive(this);
				return show;
			}
			// Goes through ShowSecondaryYAxis, which also resizes the plot and the x strips.
			set
			{
				ShowSecondaryYAxis(value);
			}
		}

		[Category("Display")]
		[Description("True if we should show the secondary x-axis")]
		public bool ShowSecondaryX
		{
			get
			{
				bool show = secondaryXAxis.show;
				GC.KeepAlive(this);
				return show;
			}
		}

		/// <summary>
		/// The argument is a unit code handed to Unit.Create, and any value of 0 or less hides the
		/// axis. With no data displayed the choice is forced to 0 and the axis hidden whatever was
		/// asked. Repeating the current choice does nothing.
		/// </summary>
		public void SetSecondaryXAxis(int secondaryAxisChoice)
		{
			if (NoDataDisplayed())
			{
				m_secondaryXAxisChoice = 0;
				ShowSecondaryXAxis(0);
			}
			else if (m_secondaryXAxisChoice != secondaryAxisChoice)
			{
				m_secondaryXAxisChoice = secondaryAxisChoice;
				secondaryXAxis.unit = RalleLin.Unit.Create(secondaryAxisChoice);
				ShowSecondaryXAxis(secondaryAxisChoice);
			}
		}

		[Category("Display")]
		[Description("Turns on and off the display of crosses for the individual data points")]
		public bool ShowDataCrosses
		{
			// This and the following display properties keep no state of their own; they read and
			// write m_graph directly.
			get
			{
				bool showDataCrosses = m_graph.ShowDataCrosses;
				GC.KeepAlive(this);
				return showDataCrosses;
			}
			set
			{
				m_graph.ShowDataCrosses = value;
				GC.KeepAlive(this);
			}
		}

		[Category("Display")]
		[Description("If EnableFadeOut is true then the display will show the previous few arrays of data")]
		public bool EnableFadeOut
		{
			get
			{
				bool enablePersistence = m_graph.EnablePersistence;
				GC.KeepAlive(this);
				return enablePersistence;
			}
			set
			{
				m_graph.EnablePersistence = value;
				GC.KeepAlive(this);
			}
		}

		[Description("Determine the duration/speed percentage of the persistence/fade out")]
		[Category("Display")]
		public uint DisplayPersistenceSpeed
		{
			get
			{
				uint displayPersistenceSpeed = m_graph.DisplayPersistenceSpeed;
				GC.KeepAlive(this);
				return displayPersistenceSpeed;
			}
			set
			{
				m_graph.DisplayPersistenceSpeed = value;
				GC.KeepAlive(this);
			}
		}

		[Category("Properties")]
		[Description("Background Color")]
		public Color BackgroundColor
		{
			get
			{
				Color backgroundColor = m_graph.BackgroundColor;
				GC.KeepAlive(this);
				return backgroundColor;
			}
			set
			{
				m_graph.BackgroundColor = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Hides the inherited BackColor with a setter only. It colours the plot and all four axes
		/// and does not assign the base control's BackColor.
		/// </summary>
		public new Color BackColor
		{
			set
			{
				m_graph.BackColor = value;
				leftAxis.BackColor = value;
				rightAxis.BackColor = value;
				bottomAxis.BackColor = value;
				secondaryXAxis.BackColor = value;
				GC.KeepAlive(this);
			}
		}

		[Description("Grid Density for the x-Axis, the number of grid lines on the horizontal axis")]
		[Category("Layout")]
		public uint GridDensityX
		{
			get
			{
				return m_gridDensityX;
			}
			// Routed through SetGridDensity so both x strips and the plot grid change together.
			set
			{
				SetGridDensity(value, RalleLin.PlotAxis.Bottom);
			}
		}

		[Description("Grid Density for the y-Axis, the number of grid lines on the vertical axis")]
		[Category("Layout")]
		public uint GridDensityY
		{
			get
			{
				return m_gridDensityY;
			}
			set
			{
				SetGridDensity(value, RalleLin.PlotAxis.Left);
			}
		}

		public bool DisplayDivisionStringX
		{
			get
			{
				return m_DisplayDivisionStringX;
			}
			set
			{
				SetDisplayDivisionValue(value, RalleLin.PlotAxis.Bottom);
			}
		}

		public bool DisplayDivisionStringY
		{
			get
			{
				return m_DisplayDivisionStringY;
			}
			set
			{
				SetDisplayDivisionValue(value, RalleLin.PlotAxis.Left);
			}
		}

		[Description("Tick Marks On or Off for the x-Axis")]
		[Category("Layout")]
		public bool TickMarksX
		{
			get
			{
				bool on = m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.on;
				GC.KeepAlive(this);
				return on;
			}
			// Changes only the stored flag and repaints the strip; grid points are recomputed with
			// or without a tick count on the next UpdateXSlider.
			set
			{
				m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.on = value;
				bottomAxis.display.Invalidate();
				GC.KeepAlive(this);
			}
		}

		[Category("Layout")]
		[Description("Tick Marks On or Off for the y-Axis ")]
		public bool TickMarksY
		{
			// The getter reads the left axis only, while the setter applies the flag to both the
			// left and the right axis.
			get
			{
				bool on = m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.on;
				GC.KeepAlive(this);
				return on;
			}
			set
			{
				m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.on = value;
				m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.on = value;
				leftAxis.display.Invalidate();
				rightAxis.display.Invalidate();
				GC.KeepAlive(this);
			}
		}

		[Category("Properties")]
		[Description("x-axis is locked for accidental rescaling")]
		public bool LockedX
		{
			get
			{
				bool result = !m_graph.Zoomable_X;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				m_graph.Zoomable_X = !value;
				GC.KeepAlive(this);
			}
		}

		[Description("Grid Color")]
		[Category("Properties")]
		public Color GridColor
		{
			get
			{
				Color gridColor = m_graph.GridColor;
				GC.KeepAlive(this);
				return gridColor;
			}
			set
			{
				m_graph.GridColor = value;
				GC.KeepAlive(this);
			}
		}

		[Category("Properties")]
		[Description("Color of the vertical markers")]
		public Color VBarColor
		{
			get
			{
				Color vBarColor = m_graph.VBarColor;
				GC.KeepAlive(this);
				return vBarColor;
			}
			set
			{
				m_graph.VBarColor = value;
				GC.KeepAlive(this);
			}
		}

		[Category("Properties")]
		[Description("Color of the horizontal markers")]
		public Color HBarColor
		{
			get
			{
				Color hBarColor = m_graph.HBarColor;
				GC.KeepAlive(this);
				return hBarColor;
			}
			set
			{
				m_graph.HBarColor = value;
				GC.KeepAlive(this);
			}
		}

		[Description("Color of the fixed markers")]
		[Category("Properties")]
		public Color FixedMarkerColor
		{
			get
			{
				Color fixedMarkerColor = ((LinePlot.LinePlotControl)m_graph).FixedMarkerColor;
				GC.KeepAlive(this);
				return fixedMarkerColor;
			}
			set
			{
				((LinePlot.LinePlotControl)m_graph).FixedMarkerColor = value;
				GC.KeepAlive(this);
			}
		}

		[Category("Properties")]
		[Description("Plot line width")]
		public int LineWidth
		{
			get
			{
				int lineWidth = m_graph.LineWidth;
				GC.KeepAlive(this);
				return lineWidth;
			}
			set
			{
				m_graph.LineWidth = value;
				GC.KeepAlive(this);
			}
		}

		[Description("Allow the graph to steal focus")]
		[Category("Properties")]
		public bool FocusStealing
		{
			get
			{
				bool focusStealing = m_graph.FocusStealing;
				GC.KeepAlive(this);
				return focusStealing;
			}
			set
			{
				m_graph.FocusStealing = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Margins are given as a percentage of the data set's range, per the property
		/// descriptions, and are stored by the plot.
		/// </summary>
		[Description("Margin space below the graph, in percent of data set range")]
		[Category("Properties")]
		public double BottomMarginSpace
		{
			get
			{
				double bottomMarginSpace = m_graph.BottomMarginSpace;
				GC.KeepAlive(this);
				return bottomMarginSpace;
			}
			set
			{
				m_graph.BottomMarginSpace = value;
				GC.KeepAlive(this);
			}
		}

		[Category("Properties")]
		[Description("Margin space above the graph, in percent of data set range")]
		public double TopMarginSpace
		{
			get
			{
				double topMarginSpace = m_graph.TopMarginSpace;
				GC.KeepAlive(this);
				return topMarginSpace;
			}
			set
			{
				m_graph.TopMarginSpace = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// When enabling with no overlay shown, snapshots the plot into a 32-bit ARGB bitmap,
		/// washes it with white at alpha 128, and shows it as the background of a docked PictureBox
		/// with the activity indicator image centred on top. Any other call, including enable set
		/// to true while an overlay is already showing, removes the overlay.
		/// </summary>
		public void ShowWaitOverlay(bool enable)
		{
			Bitmap bitmap;
			if (enable && null == m_pictureOverlay)
			{
				m_pictureOverlay = new PictureBox();
				// The indicator image is read from this class's component resources under the key
				// "activityIndicator.Image".
				m_pictureOverlay.Image = (Image)new ComponentResourceManager(typeof(GeneralDataPlot)).GetObject("activityIndicator.Image");
				m_pictureOverlay.Location = new Point(0, 0);
				m_pictureOverlay.SizeMode = PictureBoxSizeMode.CenterImage;
				m_pictureOverlay.Name = "m_pictureOverlay";
				m_pictureOverlay.Size = m_graph.Size;
				m_pictureOverlay.Dock = DockStyle.Fill;
				m_pictureOverlay.TabIndex = 7;
				m_pictureOverlay.TabStop = false;
				m_pictureOverlay.Enabled = true;
				bitmap = new Bitmap(m_graph.Width, m_graph.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				Rectangle clientRectangle = m_graph.ClientRectangle;
				m_graph.DrawToBitmap(bitmap, clientRectangle);
				m_pictureOverlay.BackgroundImage = bitmap;
				// The white wash is painted onto the same bitmap object already set as
				// BackgroundImage.
				Graphics graphics = Graphics.FromImage(bitmap);
				SolidBrush brush = new SolidBrush(Color.FromArgb(128, Color.White));
				clientRectangle = m_graph.ClientRectangle;
				graphics.FillRectangle(brush, clientRectangle);
				m_graph.Controls.Add(m_pictureOverlay);
			}
			else
			{
				PictureBox pictureOverlay = m_pictureOverlay;
				if (null != pictureOverlay)
				{
					m_graph.Controls.Remove(pictureOverlay);
					m_pictureOverlay = null;
				}
			}
		}

		public abstract void UpdateDisplay(bool bRescaleX, bool bRescaleY, bool bRescaleY2);

		public abstract void UpdateDisplay(bool bRescaleX, bool bRescaleY);

		protected abstract void CreateUIComponents();

		protected abstract void UpdateXAxisUnit();

		/// <summary>
		/// Many handlers below return early when this is true.
		/// </summary>
		protected abstract bool NoDataDisplayed();

		/// <summary>
		/// Setup is virtual and runs from this base constructor, so an override executes before the
		/// derived constructor's body. If anything throws, the finally block disposes the control
		/// before the exception leaves.
		/// </summary>
		public GeneralDataPlot()
		{
			bool constructed = false;
			try
			{
				Setup();
				FreezeEmptyGraph = false;
				// -1 marks that no unit label has been applied yet.
				m_lastUpdatedXAxisUnit = -1;
				m_lastUpdatedYAxisUnit = new int[2]
				{
					-1,
					-1
				};
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Sets the index only; nothing is saved or loaded, unlike ChangeView.
		/// </summary>
		public void InitView(ushort viewIdx)
		{
			m_curView = viewIdx;
		}

		/// <summary>
		/// Returns false without doing anything for the current view or an index past the last
		/// view. Otherwise it makes sure both slots exist, saves the current settings, loads the
		/// new ones and only then switches the index. RememberCurrentViewSettings must run first
		/// because it reads m_curView as the old view and LoadSettingsOfView replaces
		/// m_displaySettings. The result is true if the new view had saved settings. Example: from
		/// view 0, a first ChangeView(3) loads defaults and returns false.
		/// </summary>
		public bool ChangeView(ushort viewIdx)
		{
			if (m_curView == viewIdx)
			{
				return false;
			}
			if (viewIdx >= GetNumberOfAvailableViews())
			{
				return false;
			}
			InitViewSettings(viewIdx);
			RememberCurrentViewSettings();
			bool result = LoadSettingsOfView(viewIdx);
			m_curView = viewIdx;
			return result;
		}

		public ushort GetCurrentView()
		{
			return m_curView;
		}

		/// <summary>
		/// Fixed at five; Setup sizes m_viewSettings from this value.
		/// </summary>
		public ushort GetNumberOfAvailableViews()
		{
			return 5;
		}

		/// <summary>
		/// Does nothing with no data. Marker readouts are refreshed first, then the plot is
		/// redrawn, and an axis strip or slider is refreshed only when its shown range differs from
		/// the plot's. The secondary check also calls UpdateYAxis, which refreshes both y axes.
		/// </summary>
		public void RedrawDisplay(bool bRecalc)
		{
			if (!NoDataDisplayed())
			{
				UpdateLineMarkerValues();
				m_graph.UpdateDisplay(bRecalc);
				if (NeedToUpdateHorizontalAxis())
				{
					UpdateXSlider();
				}
				if (NeedToUpdatePrimaryYAxis())
				{
					UpdateYAxis();
				}
				if (NeedToUpdateSecondaryYAxis())
				{
					UpdateYAxis();
				}
			}
		}

		/// <summary>
		/// Uses the first two enabled markers in either order. Example: positions 500 and 300 give
		/// a zoom of 300..500. Values pass through float before being stored. Returns false when
		/// fewer than two markers are enabled or none are returned.
		/// </summary>
		public bool SetZoomArea_LineMarkers()
		{
			RalleLin.IMarker[] enabledMarkers = m_lineMarker.GetEnabledMarkers();
			if (enabledMarkers != null && enabledMarkers.Length >= 2)
			{
				double position1 = ((LineMarker)enabledMarkers[0]).Position;
				double position2 = ((LineMarker)enabledMarkers[1]).Position;
				m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.min = (float)Math.Min(position1, position2);
				m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.max = (float)Math.Max(position1, position2);
				SetBottomAxis(m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.max, true);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Zooms the left axis between the left-axis values (Value1) of the first two enabled level
		/// markers, in either order.
		/// </summary>
		public bool SetZoomArea_LevelMarkers()
		{
			RalleLin.IMarker[] enabledMarkers = m_levelMarker.GetEnabledMarkers();
			if (enabledMarkers != null && enabledMarkers.Length >= 2)
			{
				double level1 = ((LevelMarker)enabledMarkers[0]).Value1;
				double level2 = ((LevelMarker)enabledMarkers[1]).Value1;
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min = (float)Math.Min(level1, level2);
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max = (float)Math.Max(level1, level2);
				SetLeftAxis(m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max, true);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Level markers are numbered from 3 in the title (index 0 shows "Marker 3"), line markers
		/// from 1. Any index other than 0 treats marker 0 as the other marker. On OK the marker
		/// moves on the left axis, the event is raised, then the display is redrawn.
		/// </summary>
		public void OnShowLevelMarkerDialog(int barIdx)
		{
			CursorDialog cursorDialog = new CursorDialog(CursorDialog.Mode.LEVEL_MARKER_MODE);
			cursorDialog.MarkerPosition = m_levelMarker[barIdx].Value1;
			cursorDialog.Text = $"Marker {barIdx + 3:D}";
			int otherIdx = ((barIdx == 0) ? 1 : 0);
			if (m_levelMarker[otherIdx].IsEnabled)
			{
				cursorDialog.RegisterOtherMarker(m_levelMarker[otherIdx].Value1, m_levelMarker[otherIdx].Value2);
			}
			if (DisplayCursorDialog(cursorDialog, barIdx))
			{
				m_levelMarker[barIdx].MoveTo(cursorDialog.MarkerPosition, RalleLin.PlotAxis.Left);
				raise_HorizontalBarChanged((uint)barIdx);
				RedrawDisplay(false);
			}
		}

		/// <summary>
		/// Same flow as the level dialog but for x positions; here the redraw happens before
		/// VerticalBarChanged is raised, so handlers see refreshed readouts.
		/// </summary>
		public void OnShowLineMarkerDialog(int barIdx)
		{
			CursorDialog cursorDialog = new CursorDialog(CursorDialog.Mode.LINE_MARKER_MODE);
			cursorDialog.MarkerPosition = m_lineMarker[barIdx].Position;
			cursorDialog.MarkerIndex = (uint)barIdx;
			int otherIdx = ((barIdx == 0) ? 1 : 0);
			if (m_lineMarker[otherIdx].IsEnabled)
			{
				cursorDialog.RegisterOtherMarker(m_lineMarker[otherIdx].Position);
			}
			cursorDialog.Text = $"Marker {barIdx + 1:D}";
			if (DisplayCursorDialog(cursorDialog, barIdx))
			{
				m_lineMarker[barIdx].MoveTo(cursorDialog.MarkerPosition);
				RedrawDisplay(false);
				raise_VerticalBarChanged((uint)barIdx);
			}
		}

		/// <summary>
		/// Without keepDisplayRange the stored full and zoom ranges reset to 0..10. Sliders and y
		/// strips are refreshed either way.
		/// </summary>
		public virtual void ClearGraph(bool keepDisplayRange)
		{
			m_graph.ClearGraph(keepDisplayRange);
			if (!keepDisplayRange)
			{
				m_displaySettings[RalleLin.PlotAxis.Bottom].fullRange.min = 0.0;
				m_displaySettings[RalleLin.PlotAxis.Bottom].fullRange.max = 10.0;
				m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min = 0.0;
				m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max = 10.0;
				m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min = 0.0;
				m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max = 10.0;
				m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.min = 0.0;
				m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.max = 10.0;
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min = 0.0;
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max = 10.0;
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min = 0.0;
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max = 10.0;
			}
			UpdateXSlider();
			UpdateYAxis();
		}

		public void ClearHistory()
		{
			m_graph.ClearHistory();
			GC.KeepAlive(this);
		}

		public void ForceUpdate()
		{
			m_graph.ForceUpdate();
			UpdateXSlider();
			UpdateYAxis();
		}

		/// <summary>
		/// Only the plot zooms here; neither the slider nor HorizontalChanged is updated by this
		/// method.
		/// </summary>
		public void Zoom_X(float factor)
		{
			m_graph.Zoom_X(factor);
		}

		/// <summary>
		/// The factor is a fraction of the visible width, negated to move left.
		/// </summary>
		public void StepLeft(float factor)
		{
			StepGraph(0f - factor);
		}

		public void StepRight(float factor)
		{
			StepGraph(factor);
		}

		public void SetFocusOnGraph()
		{
			m_graph.Focus();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The stored zoom range follows the plot. With bUpdate, UpdateYAxis then re-reads the
		/// range from the plot and overwrites it. No VerticalChanged event is raised here.
		/// </summary>
		public void SetLeftAxis(double lmin, double lmax, bool bUpdate)
		{
			m_graph.SetLeftAxis(lmin, lmax, bUpdate);
			m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min = lmin;
			m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max = lmax;
			if (bUpdate)
			{
				UpdateYAxis();
			}
		}

		/// <summary>
		/// HorizontalChanged is raised even when bUpdate is false; only the slider refresh depends
		/// on it.
		/// </summary>
		public void SetBottomAxis(double bmin, double bmax, bool bUpdate)
		{
			m_graph.SetBottomAxis(bmin, bmax, bUpdate);
			m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.min = bmin;
			m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.max = bmax;
			if (bUpdate)
			{
				UpdateXSlider();
			}
			raise_HorizontalChanged();
		}

		/// <summary>
		/// Lays the parts out as fractions of the page: left strip 7% of the width, graph 93% (86%
		/// with the right axis), graph height 95% (90% with the secondary x axis), strips 5% high.
		/// Example 1000x800 with both extra axes: graph 860x720 at (70,0), bottom strip at
		/// (70,720), right strip at (930,0), secondary x strip at (70,760).
		/// </summary>
		public virtual void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, RalleLin.ScreenShotOptions screenshotOptions)
		{
			int graphWidth;
			int graphHeight;
			SolidBrush solidBrush = null;
			if (rightAxis.show)
			{
				graphWidth = (int)(plotWidth * 0.86);
			}
			else
			{
				graphWidth = (int)(plotWidth * 0.93);
			}
			if (secondaryXAxis.show)
			{
				graphHeight = (int)(plotHeight * 0.9);
			}
			else
			{
				graphHeight = (int)(plotHeight * 0.95);
			}
			int stripHeight = (int)(plotHeight * 0.05);
			int stripWidth = (int)(plotWidth * 0.07);
			Bitmap graphImage = new Bitmap(graphWidth, graphHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Bitmap bottomAxisImage = new Bitmap(graphWidth, stripHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Bitmap secondaryXAxisImage = new Bitmap(graphWidth, stripHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Bitmap leftAxisImage = new Bitmap(stripWidth, graphHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Bitmap rightAxisImage = new Bitmap(stripWidth, graphHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Graphics graphGraphics = Graphics.FromImage(graphImage);
			Graphics bottomAxisGraphics = Graphics.FromImage(bottomAxisImage);
			Graphics secondaryXAxisGraphics = Graphics.FromImage(secondaryXAxisImage);
			Graphics leftAxisGraphics = Graphics.FromImage(leftAxisImage);
			Graphics rightAxisGraphics = Graphics.FromImage(rightAxisImage);
			SolidBrush whiteBrush = new SolidBrush(Color.White);
			bool completed = false;
			try
			{
				// Each part bitmap is filled white before it draws itself; hidden axes are neither
				// filled nor drawn.
				solidBrush = whiteBrush;
				graphGraphics.FillRectangle(solidBrush, 0, 0, graphWidth, graphHeight);
				bottomAxisGraphics.FillRectangle(solidBrush, 0, 0, graphWidth, stripHeight);
				leftAxisGraphics.FillRectangle(solidBrush, 0, 0, stripWidth, graphHeight);
				if (rightAxis.show)
				{
					rightAxisGraphics.FillRectangle(solidBrush, 0, 0, stripWidth, graphHeight);
				}
				if (secondaryXAxis.show)
				{
					secondaryXAxisGraphics.FillRectangle(solidBrush, 0, 0, graphWidth, stripHeight);
				}
				m_graph.PrintDisplay(graphGraphics, graphWidth, graphHeight, screenshotOptions);
				bottomAxis.display.PrintDisplay(bottomAxisGraphics, graphWidth, stripHeight);
				leftAxis.display.PrintDisplay(leftAxisGraphics, stripWidth, graphHeight);
				if (rightAxis.show)
				{
					rightAxis.display.PrintDisplay(rightAxisGraphics, stripWidth, graphHeight);
				}
				if (secondaryXAxis.show)
				{
					secondaryXAxis.display.PrintDisplay(secondaryXAxisGraphics, graphWidth, stripHeight);
				}
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				// The whole page is filled white first, then the part images are placed, then a
				// 2-pixel black frame is drawn around the graph area.
				g.FillRectangle(solidBrush, 0, 0, (int)plotWidth, (int)plotHeight);
				g.DrawImage(leftAxisImage, 0, 0);
				g.DrawImage(graphImage, stripWidth, 0);
				g.DrawImage(bottomAxisImage, stripWidth, graphHeight);
				if (rightAxis.show)
				{
					g.DrawImage(rightAxisImage, stripWidth + graphWidth, 0);
				}
				if (secondaryXAxis.show)
				{
					g.DrawImage(secondaryXAxisImage, stripWidth, stripHeight + graphHeight);
				}
				Pen pen = new Pen(Color.Black, 2f);
				bool frameCompleted = false;
				try
				{
					g.DrawLine(pen, stripWidth, 0, stripWidth, graphHeight);
					g.DrawLine(pen, stripWidth, graphHeight, stripWidth + graphWidth, graphHeight);
					g.DrawLine(pen, stripWidth + graphWidth, 0, stripWidth + graphWidth, graphHeight);
					g.DrawLine(pen, stripWidth, 0, stripWidth + graphWidth, 0);
					if (graphGraphics != null)
					{
						graphGraphics.Dispose();
					}
					if (bottomAxisGraphics != null)
					{
						bottomAxisGraphics.Dispose();
					}
					if (secondaryXAxisImage != null)
					{
						secondaryXAxisImage.Dispose();
					}
					if (leftAxisImage != null)
					{
						leftAxisImage.Dispose();
					}
					if (rightAxisGraphics != null)
					{
						rightAxisGraphics.Dispose();
					}
					GC.KeepAlive(this);
					frameCompleted = true;
				}
				finally
				{
					if (!frameCompleted)
					{
						pen.Dispose();
					}
				}
				pen.Dispose();
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					solidBrush.Dispose();
				}
			}
			solidBrush.Dispose();
		}

		public virtual Point GetPosition(Point point, Size size)
		{
			return Point.Empty;
		}

		public double MinY(RalleLin.PlotAxis axis)
		{
			double result = m_graph.MinY((uint)axis);
			GC.KeepAlive(this);
			return result;
		}

		public double MaxY(RalleLin.PlotAxis axis)
		{
			double result = m_graph.MaxY((uint)axis);
			GC.KeepAlive(this);
			return result;
		}

		public double MinX()
		{
			double result = m_graph.MinX();
			GC.KeepAlive(this);
			return result;
		}

		public double MaxX()
		{
			double result = m_graph.MaxX();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Fixed order Left then Right; UpdateYAxis and UpdateYAxisUnit loop over this array.
		/// </summary>
		public static RalleLin.PlotAxis[] VerticalAxes()
		{
			return new RalleLin.PlotAxis[2]
			{
				RalleLin.PlotAxis.Left,
				RalleLin.PlotAxis.Right
			};
		}

		/// <summary>
		/// Maps the enum to its Axis object; any other value throws ArgumentException.
		/// </summary>
		public Axis DisplayedAxis(RalleLin.PlotAxis axis)
		{
			if (RalleLin.PlotAxis.Left == axis)
			{
				return leftAxis;
			}
			if (RalleLin.PlotAxis.Right == axis)
			{
				return rightAxis;
			}
			if (RalleLin.PlotAxis.Bottom == axis)
			{
				return bottomAxis;
			}
			if (RalleLin.PlotAxis.SecondaryXAxis == axis)
			{
				return secondaryXAxis;
			}
			throw new ArgumentException("Invalid axis");
		}

		/// <summary>
		/// Ignored unless the secondary axis and its display exist and the wavelength is positive.
		/// </summary>
		public void SetExcitationWavelengthForSecondaryAxis(double excitationWavelength)
		{
			Axis axis = secondaryXAxis;
			if (axis != null)
			{
				GraphAxes.GraphAxesControl display = axis.display;
				if (display != null && excitationWavelength > 0.0)
				{
					display.SetExcitationWavelengthForAxis(excitationWavelength);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Disposes the designer component container, if one was created.
		/// </summary>
		private void DisposeComponents()
		{
			IContainer container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shifts the view by a fraction of its width. Example: visible 100..200 with factor 0.1
		/// moves to 110..210. If either end would leave the plot's full range the step is dropped
		/// entirely rather than clamped. HorizontalChanged is not raised here.
		/// </summary>
		protected void StepGraph(float factor)
		{
			double minX = m_graph.MinX();
			double step = factor * (m_graph.MaxX() - minX);
			double min = m_graph.MinX() + step;
			double max = m_graph.MaxX() + step;
			if (!(min < m_graph.FullPlotMinX) && !(max > m_graph.FullPlotMaxX))
			{
				m_graph.SetBottomAxis(min, max, true);
				m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.min = min;
				m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.max = max;
				UpdateXSlider();
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Attached to level marker 0 in CreateNewLevelMarkerCollection; enables the marker at both
		/// values without raising an event.
		/// </summary>
		protected void OnSetLevelMarker1Value(double Value1, double Value2)
		{
			m_levelMarker[0].EnableAt(Value1, Value2);
			GC.KeepAlive(this);
		}

		protected void OnSetLevelMarker2Value(double Value1, double Value2)
		{
			m_levelMarker[1].EnableAt(Value1, Value2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Attached to line marker 0; unlike the level handlers it raises VerticalBarChanged.
		/// </summary>
		protected void OnSetLineMarker1Value(double Value)
		{
			m_lineMarker[0].MoveTo(Value);
			raise_VerticalBarChanged(0u);
		}

		protected void OnSetLineMarker2Value(double Value)
		{
			m_lineMarker[1].MoveTo(Value);
			raise_VerticalBarChanged(1u);
		}

		/// <summary>
		/// Reads Top as the y minimum and Bottom as the maximum, matching get_ZoomArea. Any axis
		/// other than Left goes to the plot's right axis. The plot is updated with bUpdate false,
		/// and the bottom range goes through SetBottomAxis, which still raises HorizontalChanged.
		/// </summary>
		protected void SetZoomArea(RectangleF area, RalleLin.PlotAxis axis)
		{
			if (axis == RalleLin.PlotAxis.Left)
			{
				m_graph.SetLeftAxis(area.Top, area.Bottom, false);
			}
			else
			{
				m_graph.SetRightAxis(area.Top, area.Bottom, false);
			}
			m_displaySettings[axis].zoomRange.min = area.Top;
			m_displaySettings[axis].zoomRange.max = area.Bottom;
			SetBottomAxis(area.Left, area.Right, false);
			GC.KeepAlive(this);
		}

		protected void SetFullDisplayArea(RectangleF area, RalleLin.PlotAxis axis)
		{
		}

		/// <summary>
		/// Returns at once when the state does not change. Otherwise the plot width is recomputed.
		/// Example with Width 800, display 76 and slider 21: showing gives 800 - 2*(21+76+10) =
		/// 586, hiding gives 800 - 20 - 76 - 21 = 683. The bottom strip and slider, and the
		/// secondary x strip when shown, take the same width.
		/// </summary>
		protected void ShowSecondaryYAxis(bool show)
		{
			if (rightAxis.show == show)
			{
				GC.KeepAlive(this);
				return;
			}
			rightAxis.show = show;
			int graphWidth;
			if (show)
			{
				graphWidth = Width - (leftAxis.slider.Width + (leftAxis.display.Width + 10)) * 2;
			}
			else
			{
				graphWidth = Width + (-20 - leftAxis.display.Width - leftAxis.slider.Width);
			}
			m_graph.Size = new Size(graphWidth, m_graph.Height);
			bottomAxis.display.Size = new Size(graphWidth, bottomAxis.display.Height);
			bottomAxis.slider.Size = new Size(graphWidth, bottomAxis.slider.Height);
			if (secondaryXAxis.show)
			{
				secondaryXAxis.display.Size = new Size(graphWidth, secondaryXAxis.display.Height);
			}
			if (rightAxis.show)
			{
				// 76 and 21 are the same strip and slider widths ShowSecondaryXAxis gives the left
				// axis.
				rightAxis.display.Size = new Size(76, m_graph.Height);
				rightAxis.slider.Size = new Size(21, m_graph.Height);
				UpdateYAxisUnit();
			}
		}

		/// <summary>
		/// Any value above 0 shows the axis. The plot height is recomputed, e.g. Height 500, strip
		/// 30, slider 20: shown 500 - 60 - 20 = 420, hidden 500 - 3 - 30 - 20 = 447. The bottom
		/// strip, its slider and then the secondary strip are stacked directly below the plot, and
		/// the y strips take the new height.
		/// </summary>
		protected void ShowSecondaryXAxis(int show)
		{
			if (show > 0)
			{
				secondaryXAxis.show = true;
			}
			else
			{
				secondaryXAxis.show = false;
			}
			int graphHeight;
			if (secondaryXAxis.show)
			{
				graphHeight = Height - bottomAxis.display.Height * 2 - bottomAxis.slider.Height;
			}
			else
			{
				graphHeight = Height + (-3 - bottomAxis.display.Height - bottomAxis.slider.Height);
			}
			m_graph.Size = new Size(m_graph.Width, graphHeight);
			Rectangle graphBounds = new Rectangle(new Point(m_graph.Left, m_graph.Top), m_graph.Size);
			bottomAxis.display.Location = new Point(graphBounds.Left, graphBounds.Bottom);
			Rectangle bottomDisplayBounds = new Rectangle(bottomAxis.display.Location, bottomAxis.display.Size);
			bottomAxis.slider.Location = new Point(bottomDisplayBounds.Left, bottomDisplayBounds.Bottom);
			Rectangle bottomSliderBounds = new Rectangle(bottomAxis.slider.Location, bottomAxis.slider.Size);
			leftAxis.display.Size = new Size(76, graphHeight);
			leftAxis.slider.Size = new Size(21, graphHeight);
			if (rightAxis.show)
			{
				rightAxis.display.Size = new Size(76, graphHeight);
				rightAxis.slider.Size = new Size(21, graphHeight);
			}
			if (secondaryXAxis.show)
			{
				secondaryXAxis.display.Size = new Size(m_graph.Width, secondaryXAxis.display.Height);
				secondaryXAxis.display.Location = new Point(bottomSliderBounds.Left, bottomSliderBounds.Bottom);
				// Units and slider are refreshed only when the axis is shown.
				UpdateXAxisUnit();
				UpdateXSlider();
			}
		}

		/// <summary>
		/// Left and Right both set the shared y density and both y strips; Bottom sets the x
		/// density and both x strips; any other axis changes no field but still pushes the grid to
		/// the plot.
		/// </summary>
		protected virtual void SetGridDensity(uint density, RalleLin.PlotAxis axis)
		{
			if (RalleLin.PlotAxis.Left != axis && RalleLin.PlotAxis.Right != axis)
			{
				if (RalleLin.PlotAxis.Bottom == axis)
				{
					m_gridDensityX = density;
					bottomAxis.display.GridDivisions = (int)density;
					bottomAxis.display.Invalidate();
					secondaryXAxis.display.GridDivisions = (int)density;
					secondaryXAxis.display.Invalidate();
				}
			}
			else
			{
				m_gridDensityY = density;
				leftAxis.display.GridDivisions = (int)density;
				rightAxis.display.GridDivisions = (int)density;
				leftAxis.display.Invalidate();
				rightAxis.display.Invalidate();
			}
			// The plot receives divisions minus one; UpdateXSlider adds the one back so a slider
			// page equals one division.
			Point gridDensity = new Point((int)m_gridDensityX - 1, (int)m_gridDensityY - 1);
			m_graph.GridDensity = gridDensity;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Any axis other than Bottom updates both y strips.
		/// </summary>
		protected virtual void SetDisplayDivisionValue(bool value, RalleLin.PlotAxis axis)
		{
			if (RalleLin.PlotAxis.Bottom != axis)
			{
				leftAxis.display.DisplayDivisionString = value;
				rightAxis.display.DisplayDivisionString = value;
				leftAxis.display.Invalidate();
				rightAxis.display.Invalidate();
			}
			else
			{
				bottomAxis.display.DisplayDivisionString = value;
				secondaryXAxis.display.DisplayDivisionString = value;
				bottomAxis.display.Invalidate();
				secondaryXAxis.display.Invalidate();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Maps the visible x range onto the slider scale of the full range. Example: full 0..2000,
		/// visible 500..1000 gives thumbs 250..500; with 10 divisions the plot density is 9 and the
		/// page is 250/10 = 25. The label strip gets the tick count only when tick marks are on.
		/// </summary>
		protected virtual void UpdateXSlider()
		{
			double fullPlotMaxX = m_graph.FullPlotMaxX;
			double fullPlotMinX = m_graph.FullPlotMinX;
			double bottom = m_graph.MinX();
			double top = m_graph.MaxX();
			if (m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.on)
			{
				int number = m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.number;
				bottomAxis.display.UpdateGridPoints(bottom, top, number);
			}
			else
			{
				bottomAxis.display.UpdateGridPoints(bottom, top);
			}
			// The secondary strip is updated only when shown and the bottom unit converts to other
			// x units; both unit codes are passed so the strip can label the same range in its own
			// unit.
			if (secondaryXAxis.show && RalleLin.Unit.IsMutuallyConvertibleXAxisUnit(bottomAxis.unit))
			{
				int axisUnitsToUse = bottomAxis.unit.ToInt();
				int number2 = m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.number;
				secondaryXAxis.display.UpdateGridPoints(bottom, top, number2, axisUnitsToUse, secondaryXAxis.unit.ToInt());
			}
			double fullRangeWidth = fullPlotMaxX - fullPlotMinX;
			double low = SliderResolution * (bottom - fullPlotMinX) / fullRangeWidth;
			double high = SliderResolution * (top - fullPlotMinX) / fullRangeWidth;
			Point gridDensity = m_graph.GridDensity;
			double pageSize = (high - low) / (gridDensity.X + 1);
			bottomAxis.slider.SetThumb(low, high, false);
			bottomAxis.slider.SetPageSize(pageSize);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Re-reads full and zoom ranges from the plot, then sets the y sliders, whose scale is
		/// inverted: 0 is the top of the full range. Example: full 0..100, zoom 20..60 gives
		/// thumbLow 1000*40/100 = 400 and thumbHigh 1000 - 1000*20/100 = 800. A zoom reaching past
		/// the full range clamps that thumb to 0 or 1000.
		/// </summary>
		protected virtual void UpdateYAxis()
		{
			m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min = m_graph.get_FullPlotMinY(LinePlot.VerticalAxis.Primary);
			m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max = m_graph.get_FullPlotMaxY(LinePlot.VerticalAxis.Primary);
			m_displaySettings[RalleLin.PlotAxis.Right].fullRange.min = m_graph.get_FullPlotMinY(LinePlot.VerticalAxis.Secondary);
			m_displaySettings[RalleLin.PlotAxis.Right].fullRange.max = m_graph.get_FullPlotMaxY(LinePlot.VerticalAxis.Secondary);
			RalleLin.PlotAxis[] verticalAxes = VerticalAxes();
			int i = 0;
			if (0 < verticalAxes.Length)
			{
				RalleLin.PlotAxis plotAxis;
				do
				{
					plotAxis = verticalAxes[i];
					m_displaySettings[plotAxis].zoomRange.min = m_graph.MinY((uint)plotAxis);
					m_displaySettings[plotAxis].zoomRange.max = m_graph.MaxY((uint)plotAxis);
					i++;
				}
				while (i < verticalAxes.Length);
			}
			double thumbLow;
			if (m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max <= m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max)
			{
				thumbLow = SliderResolution * (m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max - m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max) / (m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max - m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min);
			}
			else
			{
				thumbLow = 0.0;
			}
			double thumbHigh;
			if (m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min >= m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min)
			{
				thumbHigh = SliderResolution - SliderResolution * (m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min - m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min) / (m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max - m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min);
			}
			else
			{
				thumbHigh = SliderResolution;
			}
			// If a left thumb still falls outside the scale, for instance a zoom lying wholly
			// outside the full range, the whole refresh is skipped, units, labels and right axis
			// included.
			if (!(thumbLow > SliderResolution) && !(thumbHigh > SliderResolution) && !(thumbLow < 0.0) && !(thumbHigh < 0.0))
			{
				UpdateYAxisUnit();
				if (m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.on)
				{
					int number = m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.number;
					leftAxis.display.UpdateGridPoints(m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max, number);
				}
				else
				{
					leftAxis.display.UpdateGridPoints(m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max);
				}
				// The page size is a quarter of the thumb span; the static cache avoids resetting
				// an unchanged left thumb.
				if (thumbLow != s_lastLeftThumbLow || thumbHigh != s_lastLeftThumbHigh)
				{
					leftAxis.slider.SetThumb(thumbLow, thumbHigh, false);
					leftAxis.slider.SetPageSize((thumbHigh - thumbLow) * 0.25);
					s_lastLeftThumbLow = thumbLow;
					s_lastLeftThumbHigh = thumbHigh;
				}
				// The right slider repeats the same mapping only while the axis is shown, and
				// without a cache.
				if (rightAxis.show)
				{
					if (m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max <= m_displaySettings[RalleLin.PlotAxis.Right].fullRange.max)
					{
						thumbLow = SliderResolution * (m_displaySettings[RalleLin.PlotAxis.Right].fullRange.max - m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max) / (m_displaySettings[RalleLin.PlotAxis.Right].fullRange.max - m_displaySettings[RalleLin.PlotAxis.Right].fullRange.min);
					}
					else
					{
						thumbLow = 0.0;
					}
					if (m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min >= m_displaySettings[RalleLin.PlotAxis.Right].fullRange.min)
					{
						thumbHigh = SliderResolution - SliderResolution * (m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min - m_displaySettings[RalleLin.PlotAxis.Right].fullRange.min) / (m_displaySettings[RalleLin.PlotAxis.Right].fullRange.max - m_displaySettings[RalleLin.PlotAxis.Right].fullRange.min);
					}
					else
					{
						thumbHigh = SliderResolution;
					}
					rightAxis.slider.SetThumb(thumbLow, thumbHigh, false);
					rightAxis.slider.SetPageSize((thumbHigh - thumbLow) * 0.25);
					if (m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.on)
					{
						int number2 = m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.number;
						rightAxis.display.UpdateGridPoints(m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max, number2);
					}
					else
					{
						rightAxis.display.UpdateGridPoints(m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max);
					}
				}
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Relabels each shown vertical axis whose unit, or the x unit, differs from the cached
		/// code. A normalized y unit gets a suffix of "/" followed by the x unit's text. Units that
		/// can take an SI prefix pass a prefix order and no second label; others pass a second
		/// label from Differentiate(). The x cache is written once after both axes are checked.
		/// </summary>
		protected virtual void UpdateYAxisUnit()
		{
			RalleLin.PlotAxis[] verticalAxes = VerticalAxes();
			int i = 0;
			if (0 < verticalAxes.Length)
			{
				while (true)
				{
					RalleLin.PlotAxis axis = verticalAxes[i];
					Axis displayedAxis = DisplayedAxis(axis);
					if (displayedAxis.show)
					{
						if (displayedAxis.unit != m_lastUpdatedYAxisUnit[(int)axis] || bottomAxis.unit != m_lastUpdatedXAxisUnit)
						{
							string text;
							if (displayedAxis.unit.IsNormalized())
							{
								text = "/" + bottomAxis.unit.ToString();
							}
							else
							{
								text = string.Empty;
							}
							if (displayedAxis.unit.CanUseSIPrefix())
							{
								displayedAxis.display.SetAxisUnit(displayedAxis.unit.ToStringWithoutPrefix() + text, null, true, displayedAxis.unit.PrefixOrder());
							}
							else
							{
								displayedAxis.display.SetAxisUnit(displayedAxis.unit.ToStringWithoutPrefix() + text, displayedAxis.unit.Differentiate().ToStringWithoutPrefix() + text);
							}
							m_lastUpdatedYAxisUnit[(int)axis] = displayedAxis.unit.ToInt();
						}
					}
					i++;
					if (i < verticalAxes.Length)
					{
						continue;
					}
					break;
				}
			}
			m_lastUpdatedXAxisUnit = bottomAxis.unit.ToInt();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// After a drag on the plot, copies its new x range into the settings, moves the slider and
		/// raises HorizontalChanged, but only when data is displayed.
		/// </summary>
		protected void lpGraph_HorizontalDrag()
		{
			if (!NoDataDisplayed())
			{
				UpdateControl_OnGraphXChanged(true);
			}
		}

		/// <summary>
		/// Applies the zoom limits to both y ranges before refreshing the sliders; the event always
		/// reports Left, whichever axis changed.
		/// </summary>
		protected void lpGraph_VerticalChanged()
		{
			UpdateZoomRange(RalleLin.PlotAxis.Left, m_graph.MinY(0u), m_graph.MaxY(0u));
			UpdateZoomRange(RalleLin.PlotAxis.Right, m_graph.MinY(1u), m_graph.MaxY(1u));
			UpdateYAxis();
			raise_VerticalChanged(RalleLin.PlotAxis.Left);
		}

		/// <summary>
		/// Moves the line marker and takes value1 as its readout; value2 is not used.
		/// </summary>
		protected void lpGraph_VBarChanged(int barNum, double xPos, double value1, double value2)
		{
			m_lineMarker[barNum].MoveTo(xPos);
			m_lineMarker[barNum].Value = value1;
			raise_VerticalBarChanged((uint)barNum);
		}

		/// <summary>
		/// value1 is the level on the left axis and value2 the level on the right axis.
		/// </summary>
		protected void lpGraph_HBarChanged(int barNum, double xPos, double value1, double value2)
		{
			m_levelMarker[barNum].MoveTo(value1, RalleLin.PlotAxis.Left);
			m_levelMarker[barNum].MoveTo(value2, RalleLin.PlotAxis.Right);
			raise_HorizontalBarChanged((uint)barNum);
		}

		/// <summary>
		/// Inverse of UpdateXSlider. Example: full 0..2000 with thumbs 250..500 gives 500..1000,
		/// which SetBottomAxis applies and announces.
		/// </summary>
		protected void dscXAxisChanged()
		{
			if (NoDataDisplayed())
			{
				return;
			}
			double fullPlotMaxX = m_graph.FullPlotMaxX;
			double fullPlotMinX = m_graph.FullPlotMinX;
			double thumbLow = bottomAxis.slider.ThumbLow;
			double fullRangeWidth = fullPlotMaxX - fullPlotMinX;
			double min = thumbLow / SliderResolution * fullRangeWidth + fullPlotMinX;
			double thumbHigh = bottomAxis.slider.ThumbHigh;
			double max = thumbHigh / SliderResolution * fullRangeWidth + fullPlotMinX;
			SetBottomAxis(min, max, true);
		}

		/// <summary>
		/// Inverse of the inverted mapping in UpdateYAxis. Example: full 0..100 with thumbs
		/// 400..800 gives zoomMin (1 - 0.8)*100 = 20 and zoomMax 100 - 0.4*100 = 60.
		/// </summary>
		protected void dscY1AxisChanged()
		{
			if (NoDataDisplayed())
			{
				return;
			}
			double fullPlotMaxY = m_graph.get_FullPlotMaxY(LinePlot.VerticalAxis.Primary);
			double fullPlotMinY = m_graph.get_FullPlotMinY(LinePlot.VerticalAxis.Primary);
			double thumbHigh = leftAxis.slider.ThumbHigh;
			double fullRangeHeight = fullPlotMaxY - fullPlotMinY;
			double zoomMin = (1.0 - thumbHigh / SliderResolution) * fullRangeHeight + fullPlotMinY;
			double thumbLow = leftAxis.slider.ThumbLow;
			double zoomMax = fullPlotMaxY - thumbLow / SliderResolution * fullRangeHeight;
			m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min = zoomMin;
			m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max = zoomMax;
			m_graph.SetLeftAxis(m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max, true);
			UpdateYAxis();
			raise_VerticalChanged(RalleLin.PlotAxis.Left);
		}

		/// <summary>
		/// Same mapping for the right axis, but the strip's grid points are refreshed directly
		/// instead of through UpdateYAxis.
		/// </summary>
		protected void dscY2AxisChanged()
		{
			if (NoDataDisplayed())
			{
				return;
			}
			double fullPlotMaxY = m_graph.get_FullPlotMaxY(LinePlot.VerticalAxis.Secondary);
			double fullPlotMinY = m_graph.get_FullPlotMinY(LinePlot.VerticalAxis.Secondary);
			double thumbHigh = rightAxis.slider.ThumbHigh;
			double thumbLow = rightAxis.slider.ThumbLow;
			double fullRangeHeight = fullPlotMaxY - fullPlotMinY;
			double zoomMin = (1.0 - thumbHigh / SliderResolution) * fullRangeHeight + fullPlotMinY;
			double zoomMax = fullPlotMaxY - thumbLow / SliderResolution * fullRangeHeight;
			m_graph.SetRightAxis(zoomMin, zoomMax, true);
			m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min = zoomMin;
			m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max = zoomMax;
			if (m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.on)
			{
				int number = m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.number;
				rightAxis.display.UpdateGridPoints(m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max, number);
			}
			else
			{
				rightAxis.display.UpdateGridPoints(m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max);
			}
			raise_VerticalChanged(RalleLin.PlotAxis.Right);
		}

		/// <summary>
		/// The dialog starts from the current range, units, density, tick and lock state.
		/// Cancelling, or a maximum not above the minimum, discards every change including density
		/// and lock. Events fire only for settings that actually changed. While tick marks are on
		/// the tick count is set to 1.
		/// </summary>
		protected void ShowXAxisOptionDialog(object sender, EventArgs e)
		{
			AxisOptionDialog_Logic axisOptionDialog_Logic = new AxisOptionDialog_Logic(bottomAxis.display.GetInputPrefixOrder(), bottomAxis.display.GetCurrentPrefixOrder(), bottomAxis.display.DoesUsePrefix(), (int)m_gridDensityX);
			axisOptionDialog_Logic.SetUnit(bottomAxis.display.GetUnit(), bottomAxis.display.GetDifferenceUnit());
			axisOptionDialog_Logic.AxisMax = m_graph.MaxX();
			axisOptionDialog_Logic.AxisMin = m_graph.MinX();
			axisOptionDialog_Logic.ShowTickMarks = m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.on;
			axisOptionDialog_Logic.SetAxisLimits(m_graph.FullPlotMinX, m_graph.FullPlotMaxX);
			axisOptionDialog_Logic.Text = "Set x-Axis Properties";
			axisOptionDialog_Logic.LockedAxis = !m_graph.Zoomable_X;
			if (DialogResult.OK == axisOptionDialog_Logic.ShowDialog(this))
			{
				if (axisOptionDialog_Logic.AxisMax <= axisOptionDialog_Logic.AxisMin)
				{
					GC.KeepAlive(this);
					return;
				}
				uint divisionNum = axisOptionDialog_Logic.DivisionNum;
				if (divisionNum != m_gridDensityX)
				{
					SetGridDensity(axisOptionDialog_Logic.DivisionNum, RalleLin.PlotAxis.Bottom);
					raise_HorizontalGridDensityChanged();
				}
				m_graph.Zoomable_X = !axisOptionDialog_Logic.LockedAxis;
				bool on = m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.on;
				if (on != axisOptionDialog_Logic.ShowTickMarks)
				{
					m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.on = axisOptionDialog_Logic.ShowTickMarks;
					raise_HorizontalTickPropertyChanged();
				}
				if (axisOptionDialog_Logic.ShowTickMarks)
				{
					m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.number = 1;
				}
				SetBottomAxis(axisOptionDialog_Logic.AxisMin, axisOptionDialog_Logic.AxisMax, true);
				bottomAxis.display.Invalidate();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same flow for the primary y axis, bounded to plus or minus 1E+09. The full range is
		/// widened to cover the new zoom, e.g. full 0..100 with zoom 50..150 becomes 0..150, so the
		/// slider mapping stays within its scale. The full range used is the one UpdateYAxis last
		/// stored.
		/// </summary>
		protected void ShowY1AxisOptionDialog(object sender, EventArgs e)
		{
			AxisOptionDialog_Logic axisOptionDialog_Logic = new AxisOptionDialog_Logic(leftAxis.display.GetInputPrefixOrder(), leftAxis.display.GetCurrentPrefixOrder(), leftAxis.display.DoesUsePrefix(), (int)m_gridDensityY);
			axisOptionDialog_Logic.SetUnit(leftAxis.display.GetUnit(), leftAxis.display.GetDifferenceUnit());
			axisOptionDialog_Logic.AxisMax = m_graph.MaxY(0u);
			axisOptionDialog_Logic.AxisMin = m_graph.MinY(0u);
			axisOptionDialog_Logic.ShowTickMarks = m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.on;
			axisOptionDialog_Logic.SetAxisLimits(-1E+09, 1E+09);
			axisOptionDialog_Logic.Text = "Set Primary y-Axis Properties";
			axisOptionDialog_Logic.LockedAxis = !m_graph.get_Zoomable_Y(LinePlot.VerticalAxis.Primary);
			if (DialogResult.OK == axisOptionDialog_Logic.ShowDialog(this))
			{
				if (axisOptionDialog_Logic.AxisMax <= axisOptionDialog_Logic.AxisMin)
				{
					GC.KeepAlive(this);
					return;
				}
				m_graph.SetLeftAxis(axisOptionDialog_Logic.AxisMin, axisOptionDialog_Logic.AxisMax, true);
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min = axisOptionDialog_Logic.AxisMin;
				m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max = axisOptionDialog_Logic.AxisMax;
				m_graph.set_FullPlotMinY(LinePlot.VerticalAxis.Primary, Math.Min(axisOptionDialog_Logic.AxisMin, m_displaySettings[RalleLin.PlotAxis.Left].fullRange.min));
				m_graph.set_FullPlotMaxY(LinePlot.VerticalAxis.Primary, Math.Max(axisOptionDialog_Logic.AxisMax, m_displaySettings[RalleLin.PlotAxis.Left].fullRange.max));
				m_graph.set_Zoomable_Y(LinePlot.VerticalAxis.Primary, !axisOptionDialog_Logic.LockedAxis);
				uint divisionNum = axisOptionDialog_Logic.DivisionNum;
				if (divisionNum != m_gridDensityY)
				{
					SetGridDensity(axisOptionDialog_Logic.DivisionNum, RalleLin.PlotAxis.Left);
					raise_VerticalGridDensityChanged();
				}
				bool on = m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.on;
				if (on != axisOptionDialog_Logic.ShowTickMarks)
				{
					m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.on = axisOptionDialog_Logic.ShowTickMarks;
					raise_VerticalTickPropertyChanged();
				}
				if (axisOptionDialog_Logic.ShowTickMarks)
				{
					m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.number = 1;
				}
				UpdateYAxis();
				raise_VerticalChanged(RalleLin.PlotAxis.Left);
				leftAxis.display.Invalidate();
				GC.KeepAlive(this);
			}
		}

		protected void ShowY2AxisOptionDialog(object sender, EventArgs e)
		{
			AxisOptionDialog_Logic axisOptionDialog_Logic = new AxisOptionDialog_Logic(rightAxis.display.GetInputPrefixOrder(), rightAxis.display.GetCurrentPrefixOrder(), rightAxis.display.DoesUsePrefix(), (int)m_gridDensityY);
			axisOptionDialog_Logic.SetUnit(rightAxis.display.GetUnit(), rightAxis.display.GetDifferenceUnit());
			axisOptionDialog_Logic.AxisMax = m_graph.MaxY(1u);
			axisOptionDialog_Logic.AxisMin = m_graph.MinY(1u);
			axisOptionDialog_Logic.ShowTickMarks = m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.on;
			axisOptionDialog_Logic.SetAxisLimits(-1E+09, 1E+09);
			axisOptionDialog_Logic.Text = "Set Secondary y-Axis Properties";
			axisOptionDialog_Logic.LockedAxis = !m_graph.get_Zoomable_Y(LinePlot.VerticalAxis.Secondary);
			if (DialogResult.OK == axisOptionDialog_Logic.ShowDialog(this))
			{
				if (axisOptionDialog_Logic.AxisMax <= axisOptionDialog_Logic.AxisMin)
				{
					GC.KeepAlive(this);
					return;
				}
				m_graph.SetRightAxis(axisOptionDialog_Logic.AxisMin, axisOptionDialog_Logic.AxisMax, true);
				m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.min = axisOptionDialog_Logic.AxisMin;
				m_displaySettings[RalleLin.PlotAxis.Right].zoomRange.max = axisOptionDialog_Logic.AxisMax;
				m_graph.set_FullPlotMinY(LinePlot.VerticalAxis.Secondary, Math.Min(axisOptionDialog_Logic.AxisMin, m_displaySettings[RalleLin.PlotAxis.Right].fullRange.min));
				m_graph.set_FullPlotMaxY(LinePlot.VerticalAxis.Secondary, Math.Max(axisOptionDialog_Logic.AxisMax, m_displaySettings[RalleLin.PlotAxis.Right].fullRange.max));
				m_graph.set_Zoomable_Y(LinePlot.VerticalAxis.Secondary, !axisOptionDialog_Logic.LockedAxis);
				uint divisionNum = axisOptionDialog_Logic.DivisionNum;
				if (divisionNum != m_gridDensityY)
				{
					// Passing Right behaves like Left in SetGridDensity, so both y axes share the
					// new density.
					SetGridDensity(axisOptionDialog_Logic.DivisionNum, RalleLin.PlotAxis.Right);
					raise_VerticalGridDensityChanged();
				}
				bool on = m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.on;
				if (on != axisOptionDialog_Logic.ShowTickMarks)
				{
					m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.on = axisOptionDialog_Logic.ShowTickMarks;
					raise_VerticalTickPropertyChanged();
				}
				if (axisOptionDialog_Logic.ShowTickMarks)
				{
					m_displaySettings[RalleLin.PlotAxis.Right].tickMarks.number = 1;
				}
				UpdateYAxis();
				raise_VerticalChanged(RalleLin.PlotAxis.Right);
				rightAxis.display.Invalidate();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Stores the requested range, then clamps each end to its limit when that limit is on.
		/// Example: max limit 100 with a request of 0..120 stores 0..100. Only a clamped range is
		/// pushed back to the plot; any axis other than Left goes to the right axis.
		/// </summary>
		protected void UpdateZoomRange(RalleLin.PlotAxis axis, double minV, double maxV)
		{
			m_displaySettings[axis].zoomRange.min = minV;
			m_displaySettings[axis].zoomRange.max = maxV;
			bool clamped = false;
			if (m_displaySettings[axis].zoomRangeLimit.isMaxLimitOn)
			{
				if (m_displaySettings[axis].zoomRange.max > m_displaySettings[axis].zoomRangeLimit.max)
				{
					m_displaySettings[axis].zoomRange.max = m_displaySettings[axis].zoomRangeLimit.max;
					clamped = true;
				}
			}
			if (m_displaySettings[axis].zoomRangeLimit.isMinLimitOn)
			{
				if (m_displaySettings[axis].zoomRange.min < m_displaySettings[axis].zoomRangeLimit.min)
				{
					m_displaySettings[axis].zoomRange.min = m_displaySettings[axis].zoomRangeLimit.min;
					clamped = true;
				}
			}
			if (clamped)
			{
				if (axis == RalleLin.PlotAxis.Left)
				{
					m_graph.SetLeftAxis(m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.min, m_displaySettings[RalleLin.PlotAxis.Left].zoomRange.max, true);
				}
				else
				{
					m_graph.SetRightAxis(m_displaySettings[axis].zoomRange.min, m_displaySettings[axis].zoomRange.max, true);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The collection is built on m_graph, so the plot must exist first; only slots 0 and 1 get
		/// value handlers.
		/// </summary>
		protected LineMarkerCollection CreateNewLineMarkerCollection()
		{
			LineMarkerCollection setup = new LineMarkerCollection(m_graph);
			setup[0].OnLineMarkerValueChanged += new MovableLineMarkerValueChanged(OnSetLineMarker1Value);
			setup[1].OnLineMarkerValueChanged += new MovableLineMarkerValueChanged(OnSetLineMarker2Value);
			setup.parent = this;
			return setup;
		}

		protected LevelMarkerCollection CreateNewLevelMarkerCollection()
		{
			LevelMarkerCollection setup = new LevelMarkerCollection(m_graph);
			setup[0].OnLevelMarkerValueChanged += new MovableLevelMarkerValueChanged(OnSetLevelMarker1Value);
			setup[1].OnLevelMarkerValueChanged += new MovableLevelMarkerValueChanged(OnSetLevelMarker2Value);
			setup.parent = this;
			return setup;
		}

		/// <summary>
		/// Gives the dialog both y axes' full and zoomed areas, the three units and the secondary
		/// flag, shows it modally and reports true only for OK.
		/// </summary>
		protected bool DisplayCursorDialog(CursorDialog dlg, int barIdx)
		{
			dlg.MarkerIndex = (uint)barIdx;
			RectangleF rightFullArea = get_FullDisplayArea(RalleLin.PlotAxis.Right);
			RectangleF leftFullArea = get_FullDisplayArea(RalleLin.PlotAxis.Left);
			dlg.SetFullDisplayArea(leftFullArea, rightFullArea);
			RectangleF rightZoomArea = get_ZoomArea(RalleLin.PlotAxis.Right);
			RectangleF leftZoomArea = get_ZoomArea(RalleLin.PlotAxis.Left);
			dlg.SetZoomDisplayArea(leftZoomArea, rightZoomArea);
			dlg.SetUnits(XAxisUnit, get_YAxisUnit(RalleLin.PlotAxis.Left), get_YAxisUnit(RalleLin.PlotAxis.Right));
			dlg.SetShowSecondaryY(ShowSecondaryY);
			dlg.ShowDialog();
			GC.KeepAlive(this);
			return dlg.result == DialogResult.OK;
		}

		/// <summary>
		/// Copies the plot's visible x range into the settings and slider; the event is optional.
		/// </summary>
		protected void UpdateControl_OnGraphXChanged(bool notifyParent)
		{
			m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.min = m_graph.MinX();
			m_displaySettings[RalleLin.PlotAxis.Bottom].zoomRange.max = m_graph.MaxX();
			UpdateXSlider();
			if (notifyParent)
			{
				raise_HorizontalChanged();
			}
		}

		/// <summary>
		/// Each enabled line marker's readout becomes the active channel's value at its x position;
		/// disabled markers keep their old value.
		/// </summary>
		protected void UpdateLineMarkerValues()
		{
			int i = 0;
			if (0 < m_lineMarker.Count())
			{
				do
				{
					if (m_lineMarker[i].IsEnabled)
					{
						m_lineMarker[i].Value = m_graph.GetActiveChannelValueAt(m_lineMarker[i].Position);
					}
					i++;
				}
				while (i < m_lineMarker.Count());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates the current and target slots on first use, so the save and load that follow
		/// never hit null.
		/// </summary>
		protected void InitViewSettings(ushort idxOfNewView)
		{
			if (m_viewSettings[m_curView] == null)
			{
				m_viewSettings[m_curView] = new ViewSettings();
			}
			if (m_viewSettings[idxOfNewView] == null)
			{
				m_viewSettings[idxOfNewView] = new ViewSettings();
			}
		}

		protected void RememberCurrentViewSettings()
		{
			// Display settings are copied through the DisplaySettings constructor so later edits
			// do not alter this snapshot; marker setups are taken from their Setup properties.
			ViewSettings viewSettings = m_viewSettings[m_curView];
			viewSettings.m_displaySettings = new DisplaySettings(m_displaySettings);
			viewSettings.m_lineMarkerSetup = m_lineMarker.Setup;
			viewSettings.m_levelMarkerSetup = m_levelMarker.Setup;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Tick-mark on/off is captured before the swap and reapplied, so it carries over between
		/// views rather than being stored per view. A saved DisplaySettings object becomes the live
		/// one without a copy. A view never saved loads fresh defaults and cleared marker setups,
		/// and the method returns false.
		/// </summary>
		protected bool LoadSettingsOfView(ushort idxOfNewView)
		{
			bool on = m_displaySettings[RalleLin.PlotAxis.Bottom].tickMarks.on;
			bool onY = m_displaySettings[RalleLin.PlotAxis.Left].tickMarks.on;
			ViewSettings[] viewSettings = m_viewSettings;
			DisplaySettings displaySettings = viewSettings[idxOfNewView].m_displaySettings;
			if (displaySettings != null)
			{
				m_displaySettings = displaySettings;
				m_lineMarker.Setup = viewSettings[idxOfNewView].m_lineMarkerSetup;
				m_levelMarker.Setup = m_viewSettings[idxOfNewView].m_levelMarkerSetup;
				TickMarksX = on;
				TickMarksY = onY;
				return true;
			}
			m_displaySettings = new DisplaySettings();
			m_lineMarker.Setup = null;
			m_levelMarker.Setup = null;
			TickMarksX = on;
			TickMarksY = onY;
			return false;
		}

		/// <summary>
		/// Exact double comparisons, so any difference between the plot and the strip triggers a
		/// refresh.
		/// </summary>
		protected bool NeedToUpdateHorizontalAxis()
		{
			bool result = true;
			if (m_graph.MinX() == bottomAxis.display.MinValue())
			{
				if (m_graph.MaxX() == bottomAxis.display.MaxValue())
				{
					result = false;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		protected bool NeedToUpdatePrimaryYAxis()
		{
			bool result = true;
			if (m_graph.MinY(0u) == leftAxis.display.MinValue())
			{
				if (m_graph.MaxY(0u) == leftAxis.display.MaxValue())
				{
					result = false;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Always false while the right axis is hidden.
		/// </summary>
		protected bool NeedToUpdateSecondaryYAxis()
		{
			bool result = false;
			if (rightAxis.show)
			{
				result = true;
				if (m_graph.MinY(1u) == rightAxis.display.MinValue())
				{
					if (m_graph.MaxY(1u) == rightAxis.display.MaxValue())
					{
						result = false;
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Defaults: 10 divisions on both axes, division strings on, Counts on both y axes and
		/// Wavenumbers on both x axes. Only view 0 gets a settings slot up front.
		/// </summary>
		protected virtual void Setup()
		{
			leftAxis = new Axis();
			bottomAxis = new Axis();
			rightAxis = new Axis();
			secondaryXAxis = new Axis();
			m_gridDensityX = 10u;
			m_gridDensityY = 10u;
			m_DisplayDivisionStringX = true;
			m_DisplayDivisionStringY = true;
			leftAxis.unit = new RalleLin.Counts();
			rightAxis.unit = new RalleLin.Counts();
			bottomAxis.unit = new RalleLin.Wavenumbers();
			secondaryXAxis.unit = new RalleLin.Wavenumbers();
			m_displaySettings = new DisplaySettings();
			int numberOfAvailableViews = GetNumberOfAvailableViews();
			m_viewSettings = new ViewSettings[numberOfAvailableViews];
			m_viewSettings[0] = new ViewSettings();
			m_curView = 0;
		}

		/// <summary>
		/// Raises the key event and then returns false, so the key is never marked handled here and
		/// keeps its normal processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			raise_ProcessPressedKey(ref msg, keyData);
			return false;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Disposing a live control releases the component container first; base.Dispose runs
			// in finally so it happens even if that throws.
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
