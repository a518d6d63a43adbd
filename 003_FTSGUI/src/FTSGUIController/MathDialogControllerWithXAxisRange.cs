/*
 * Base class for math dialogs that work over an x-axis range: it links the from/to boxes and the
 * unit combo to a range controller, and a preview display with line markers and a zoom area to
 * buttons that copy the range from the markers or from the visible area. When the input trace
 * changes, the range is reset to the trace's full x span and the unit selector view is chosen from
 * the trace kind. Markers that are disabled or outside the trace are then placed inside it, and
 * the preview is refreshed. Both copy methods detach OnXAxisRangeChange while they set the two
 * boxes, so the preview is rebuilt once afterwards and not once per box.
 */
using DataPlot;
using FTSCalibrationAssistant;
using System;
using System.CodeDom;
using System.Linq;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;

namespace FTSGUIController
{
  internal abstract partial class MathDialogControllerWithXAxisRange : MathDialogController, IDialogControllerWithXAxisRange
  {
    /// <summary>
    /// Created in SetupRangeControls; OnInputTraceChanged uses it, so that setup must run before
    /// any input change.
    /// </summary>
    protected TraceXRangeController m_xRangeController = null;
    protected NumericUpDown m_nud_xMin;
    protected NumericUpDown m_nud_xMax;
    protected ComboBox m_combo_xUnit;
    protected ToolTip toolTip;
    protected DataPlotControl m_mainGraph;
    protected LineMarkerCollection m_lineMarkers;
    protected IZoomableControl m_mainGraphZoom;

    protected Button m_button_GetFromMarkers;

    /// <summary>
    /// While this range is empty, markers are placed at 33% and 67% of the input's span; otherwise
    /// at its Low and High ends.
    /// </summary>
    XAxisRange initiallySelectedXRange = XAxisRange.EmptyRange();

    public MathDialogControllerWithXAxisRange(ControllerFactory factory): base(factory)
    { toolTip = new ToolTip(); }

    /// <summary>
    /// OnInputTraceChanged fills the range before the ValueChanged handlers are attached, so the
    /// first fill does not also trigger OnXAxisRangeChange; it refreshes the preview once itself.
    /// </summary>
    public void SetupRangeControls(NumericUpDown nudFrom, NumericUpDown nudTo, ComboBox rangeUnit)
    {
      ITraceCollection traces = m_traces;
      this.m_xRangeController = ControllerFactory.Instance().NewTraceXRangeController(nudFrom, nudTo, rangeUnit, traces);
      this.m_nud_xMin = nudFrom;
      this.m_nud_xMax = nudTo;
      this.m_combo_xUnit = rangeUnit;
      OnInputTraceChanged(null, null);
      nudFrom.ValueChanged += new EventHandler(this.OnXAxisRangeChange);
      nudTo.ValueChanged += new EventHandler(this.OnXAxisRangeChange);
      GC.KeepAlive(this);
    }

    public void SetInitialMarkerRange(XAxisRange selectedRangeWithMarkers)
    {
      initiallySelectedXRange = selectedRangeWithMarkers;
    }

    abstract protected void OnXAxisRangeChange(object sender, EventArgs e);

    /// <summary>
    /// Watches marker moves so that the Get-from-markers button stays enabled only while it can
    /// work.
    /// </summary>
    public virtual void RegisterMainDisplay(DataPlotControl display)
    {
      m_mainGraph = display;
      m_lineMarkers = display.m_lineMarker;
      m_mainGraph.VerticalBarChanged += new MarkerValueChanged(OnVerticalBarChanged);
      GC.KeepAlive(this);
    }

    public virtual void RegisterDisplayArea(IZoomableControl displayArea)
    { m_mainGraphZoom = displayArea; }
   
    public virtual void SetupGetFromMarkersButton(Button button_GetFromMarkers)
    {
      m_button_GetFromMarkers = button_GetFromMarkers;
      m_button_GetFromMarkers.Enabled = EnableGetFromMarkers();
      m_button_GetFromMarkers.Click += new EventHandler(button_GetFromMarkers_Click);
      toolTip.SetToolTip(button_GetFromMarkers, "Get the range from the two line markers");
      GC.KeepAlive(this);
    }

    public virtual void SetupGetFromDisplayRangeButton(Button button_GetFromMarkers)
    {
      button_GetFromMarkers.Click += new EventHandler(button_getFromDisplayRange_Click);
      toolTip.SetToolTip(button_GetFromMarkers, "Use displayed range");
      GC.KeepAlive(this);
    }

    /// <summary>
    /// True only when the marker collection exists and at least two markers are enabled.
    /// </summary>
    public virtual bool EnableGetFromMarkers()
    {
      LineMarkerCollection markers = m_lineMarkers;
      if (null != markers && markers.NumberOfEnabledMarkers() >= 2)
      {
        GC.KeepAlive(this);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Markers 0 and 1 give the two ends in either order, since SetOperationRange sorts them. The
    /// finally block attaches the handlers again even if setting the range throws. An
    /// OverflowException, for instance from converting an extreme position to decimal, is ignored
    /// without a message.
    /// </summary>
    public virtual void GetRangeFromMarkers(NumericUpDown nud_From, NumericUpDown nud_To, ComboBox combo_RangeUnit)
    {
      try
      { 
        this.m_nud_xMin.ValueChanged -= new EventHandler(this.OnXAxisRangeChange);
        this.m_nud_xMax.ValueChanged -= new EventHandler(this.OnXAxisRangeChange);
        try
        {
          LineMarkerCollection markers = m_lineMarkers;
          this.SetOperationRange(nud_From, nud_To, combo_RangeUnit, markers.op_Subscript(0).Position, markers.op_Subscript(1).Position);
        }
        finally
        {
          this.m_nud_xMin.ValueChanged += new EventHandler(this.OnXAxisRangeChange);
          this.m_nud_xMax.ValueChanged += new EventHandler(this.OnXAxisRangeChange);
        }
        UpdatePreview();
      }
      catch (OverflowException)
      {
      }
      catch (Exception e)
      {
        string title;
        title = "Sorry!";
        MessageBox.Show(("An exception occurred the fit range wasn\'t set to the marked range. Error message given was: " + e.Message), title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      GC.KeepAlive(this);

    }

    /// <summary>
    /// Sets the operation range to the x range that the display shows.
    /// </summary>
    public virtual void GetRangeFromDisplay(NumericUpDown nud_From, NumericUpDown nud_To, ComboBox combo_RangeUnit)
    {
      try
      {
        this.m_nud_xMin.ValueChanged -= new EventHandler(this.OnXAxisRangeChange);
        this.m_nud_xMax.ValueChanged -= new EventHandler(this.OnXAxisRangeChange);
        // DisplayedRange is the zoom area of the bottom axis boxed as a RectangleF; its Left and
        // Right are the visible x ends.
        System.Drawing.RectangleF shown = (System.Drawing.RectangleF)DisplayedRange;
        this.SetOperationRange(nud_From, nud_To, combo_RangeUnit, shown.Left, shown.Right);
        this.m_nud_xMin.ValueChanged += new EventHandler(this.OnXAxisRangeChange);
        this.m_nud_xMax.ValueChanged += new EventHandler(this.OnXAxisRangeChange);
        UpdatePreview();
      }
      catch (OverflowException)
      {
      }
      catch (Exception e)
      {
        MessageBox.Show(("An exception occurred the range wasn\'t set to the displayed range. Error message given was: " + e.Message), "Sorry!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// The preview holds three traces, and its display serves both as the marker source and as the
    /// zoom area, so the markers and DisplayedRange both refer to the preview.
    /// </summary>
    public override void SetupPreview(Control gbPreview)
    {
      PreviewController preview, previewToShow;
      SoftwareSettings settings = m_settings;
      preview = ControllerFactory.Instance().NewPreviewController(settings);
      this.m_preview = preview;
      preview.SetTraceNum(3);
      previewToShow = this.m_preview;
      gbPreview.Controls.Add(previewToShow.Display);
      this.RegisterMainDisplay(this.m_preview.Display);
      this.RegisterDisplayArea(this.m_preview.Display);
      GC.KeepAlive(this);
    }

    protected ValueType DisplayedRange
    {
      get
      {
        ValueType range = (ValueType)m_mainGraphZoom.get_ZoomArea(PlotAxis.Bottom);
        GC.KeepAlive(this);
        return range;
      }
    }

    virtual protected void OnInputTraceChanged(object sender, System.EventArgs e)
    {
      TraceDataWithArray input = m_inputController.GetTrace(m_comboInputTrace.SelectedIndex) as TraceDataWithArray;
      Unit xUnit = input.GetXAxisUnit();
      XAxisRange inputRange = new XAxisRange(input.XMin, input.XMax, xUnit);
      this.m_xRangeController.SetRange(inputRange);
      DisplayView view;
      // The view tells InitUnitSelector which units fit the trace kind; any trace matching none of
      // the listed kinds is treated as a spectrum.
      if (input.IsInterferogram())
        view = DisplayView.Interferogram;
      else if (input.IsRawSpectrum())
        view = DisplayView.RawSpectrum;
      else if (input.IsRawInterferogram())
        view = DisplayView.RawInterferogram;
      else
        view = input.IsOscilloscopeSampling() ? DisplayView.OscilloscopeSampling : DisplayView.Spectrum;
      this.m_xRangeController.InitUnitSelector(xUnit, view);
      if (null != m_button_GetFromMarkers)
      {
        // Default marker positions, e.g. XMin 1000 and XMax 2000 give a width of 1000 and
        // positions 1330 and 1670.
        var width = input.XMax - input.XMin;
        var markerPositions = new double[]{ input.XMin+width*0.33, input.XMin+0.67*width };
        int markerIdx = 0;
        var markerEnumerator = m_lineMarkers.GetEnumerator();

        try
        {
          while(markerEnumerator.MoveNext())
          {
            var marker = (LineMarker)markerEnumerator.Current;
           
            // Markers that are enabled and already inside the trace keep their place. The first
            // marker takes the low value and later ones the high value, and markerIdx counts every
            // marker, moved or not.
            if (!marker.IsEnabled || marker.Position > input.XMax || marker.Position < input.XMin)
            {
              if (initiallySelectedXRange.IsEmpty)
                marker.EnableAt(markerPositions[markerIdx]);
              else if (0 == markerIdx)
                marker.EnableAt(initiallySelectedXRange.Low);
              else
                marker.EnableAt(initiallySelectedXRange.High);
            }
            ++markerIdx;
          }
        }
        finally
        {
          // The enumerator is disposed in finally when it implements IDisposable, even if placing
          // a marker throws.
          IDisposable disposable;
          disposable = markerEnumerator as IDisposable;

          if (disposable != null)
            disposable.Dispose();
        }
      }
      UpdatePreview();
    }

    /// <summary>
    /// Called on every marker move, so the button follows the current number of enabled markers.
    /// </summary>
    private void OnVerticalBarChanged(uint barIdx)
    { if (null != m_button_GetFromMarkers) m_button_GetFromMarkers.Enabled = EnableGetFromMarkers(); GC.KeepAlive(this); }

    /// <summary>
    /// Both ends are converted between the combo's unit and the settings' x unit, passing the Raman
    /// excitation wavelength of the active trace's spectrum, or Double.MaxValue when there is none.
    /// The ends are then sorted, e.g. 1670 and 1330 give low 1330 and high 1670. Values beyond the
    /// box limits are clamped, since NumericUpDown.Value throws ArgumentOutOfRangeException outside
    /// Minimum to Maximum.
    /// </summary>
    private void SetOperationRange(NumericUpDown nud_From, NumericUpDown nud_To, ComboBox combo_RangeUnit, double lowValue, double highValue)
    {
      double high, low, excitationWavelength;
      Unit rangeUnit = combo_RangeUnit.SelectedItem as Unit;
      Unit settingsUnit = m_settings.xAxisUnit;
      excitationWavelength = Double.MaxValue;
      if (null != m_traces && null != m_traces.ActiveTrace() &&
        null != m_traces.ActiveTrace().Spectrum)
         excitationWavelength = m_traces.ActiveTrace().Spectrum.ExcitationWavelengthRaman;
      low = rangeUnit.ConvertValueTo(lowValue, settingsUnit, excitationWavelength);
      high = rangeUnit.ConvertValueTo(highValue, settingsUnit, excitationWavelength);
      if (high < low)
      {
        double swap = high;
        high = low;
        low = swap;
      }
      // Casting a double beyond decimal's range throws OverflowException, which both callers catch
      // and ignore.
      if ((decimal)low < nud_From.Minimum)
        nud_From.Value = nud_To.Minimum;
      else
        nud_From.Value = (decimal)low;
      if ((decimal)high > nud_To.Maximum)
        nud_To.Value = nud_To.Maximum;
      else
        nud_To.Value = (decimal)high;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Both buttons act on the controls stored by SetupRangeControls, so that setup must come
    /// first.
    /// </summary>
    private void button_GetFromMarkers_Click(object sender, EventArgs e)
    { 
      GetRangeFromMarkers(m_nud_xMin, m_nud_xMax, m_combo_xUnit);  
    }

    private void button_getFromDisplayRange_Click(object sender, EventArgs e)
    {
      GetRangeFromDisplay(m_nud_xMin, m_nud_xMax, m_combo_xUnit);
    }

  }
}
