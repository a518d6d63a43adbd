/*
 * Runs a curve fit on one input trace and shows the result in a preview. Each change of input
 * trace, curve type or x range leads to UpdatePreview, which loads the selected input into the
 * preview, builds a fit over the range in the numeric boxes and runs it, then shows the output in
 * the input's units with its name and comment. The curve type combo index picks the fit: none
 * selected gives a first-order polynomial, 0 Gaussian, 1 Lorentzian, and any higher index a
 * polynomial. The option selector must be registered before any fit is run, and the status label
 * before the first preview succeeds.
 */
using FTSGUI;
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;

namespace FTSGUIController
{
  class CurveFitDialogController : MathDialogControllerWithXAxisRange
  {
    public CurveFitDialogController(ControllerFactory f): base(f)
    {  }

    /// <summary>
    /// Hooks the combo so that every change of curve type reruns the preview; until this is called
    /// DoOperation does nothing.
    /// </summary>
    public void RegisterOptionSelector(ComboBox combo_CurveType)
    {
      m_combo_CurveType = combo_CurveType;
      m_combo_CurveType.SelectedIndexChanged += this.OnMethodChange;
      GC.KeepAlive(this);
    }

    /// <summary>
    /// UpdatePreview writes to this label without a null check, so it must be registered before the
    /// first preview runs.
    /// </summary>
    public void RegisterStatusLabel(System.Windows.Forms.Label statusLabel)
    {
      m_statusLabel = statusLabel;
    }

    /// <summary>

    /// Lists the traces that this dialog accepts as input.

    /// </summary>

    public override void SetupInputSelector(Control gbTraces)

    {

        SetupInputTraceCombo(gbTraces, IsOkInputTrace, OnInputTraceChanged);

    }


    /// <summary>
    /// Opens the dialog modeless, with Show instead of ShowDialog, after handing it this
    /// controller.
    /// </summary>
    public override void ShowDialog(IWin32Window parent)
    {
      CurveFitDialog dialog = new CurveFitDialog();
      dialog.StartPosition = FormStartPosition.CenterParent;
      dialog.RegisterController(this);
      dialog.Show(parent);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// No settings are saved: the getter gives null and the setter discards its value.
    /// </summary>
    public override XElement Configuration
    {
      get { return null; }
      set { }
    }

    protected override void OnMethodChange(object sender, EventArgs e)
    { UpdatePreview(); }

    /// <summary>
    /// The order matters: the input goes into its preview slot before DoOperation runs, and the
    /// output is read back from the preview only afterwards. A failure at any step, such as an
    /// input that is not a TraceDataWithArray, ends in a message box with the stack trace.
    /// </summary>
    override protected void UpdatePreview()
    {
      try
      {
        int inputIdx = m_comboInputTrace.SelectedIndex;
        TraceDataWithArray input = m_inputController.GetTrace(inputIdx) as TraceDataWithArray;
        m_settings.PrimaryYAxisUnit = input.GetYAxisUnit();
        m_preview.SetTrace(InputTraceInPrevew, input, "Input");
        DoOperation();
        Trace output = m_preview.Traces.GetTrace(OutputTraceInPrevew) as Trace;
        output.Show = true;
        m_preview.SetTrace(OutputTraceInPrevew, output.data, "Output");
        // The output is put into the input trace's x and y units.
        output.data.ConvertXAxisDataTo(input.GetXAxisUnit());
        output.data.ConvertYAxisDataTo(input.GetYAxisUnit());
        m_preview.UpdateDisplay(false, true);
        m_preview.RedrawDisplay(true);
        m_statusLabel.Text = string.Empty;
        // The output keeps the input's name, or "Curve Fitted" if that name is empty, and copies
        // the comment only when it is not empty.
        if (input.Name != "")
          output.data.Name = input.Name;
        else
        {
          output.data.Name = "Curve Fitted";
        }
        if (input.Comment != "")
          output.data.Comment = input.Comment;
      }
      catch (Exception e)
      {
        string title;
        title = "Failure";
        MessageBox.Show(("UpdatePreview() failed: " + e.Message + e.StackTrace), title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }

      GC.KeepAlive(this);
    }

    protected override void OnXAxisRangeChange(object sender, EventArgs e)
    {
      if (false == m_xRangeController.SuppressUpdate)
      { GC.KeepAlive(this); UpdatePreview(); }
    }

    /// <summary>
    /// fitRange must be rebuilt here first, because GetOperation builds every fit from it.
    /// </summary>
    private void DoOperation()
    {
      if (null != m_combo_CurveType)
      {
        Unit xUnit = m_combo_xUnit.SelectedItem as Unit;
        this.fitRange = new XAxisRange((double)this.m_nud_xMin.Value, (double)this.m_nud_xMax.Value, xUnit);
        CurveFit operation = this.GetOperation();
        operation.UseDisplayedData = true;
        this.DoOperation(operation);
        IDisposable disposable = operation as IDisposable;
        if (disposable != null)
          disposable.Dispose();
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Maps the curve type index to a fit, e.g. index 1 gives a Lorentzian fit.
    /// </summary>
    CurveFit GetOperation()
    {
      if (-1 == m_combo_CurveType.SelectedIndex)
      {
        GC.KeepAlive(this);
        return new PolynomialFit(fitRange, 1);
      }
      else 
      {
      if (0 == m_combo_CurveType.SelectedIndex)
      {
        GC.KeepAlive(this);
        return new GaussianFit(fitRange);
      }
      else 
      {
      if (1 == m_combo_CurveType.SelectedIndex)
      {
        GC.KeepAlive(this);
        return new LorentzianFit(fitRange);
      }
      else
      {
        // Indices from 2 up give a polynomial of order index minus 2, e.g. index 4 gives order 2
        // and index 2 gives order 0.
        uint polOrder = (uint)(m_combo_CurveType.SelectedIndex - 2);
        return new PolynomialFit(fitRange, polOrder);
      }}}
    }

    private void OnParametersChange(object sender, System.EventArgs e)
    { UpdatePreview(); }
        
    /// <summary>
    /// Only non-empty traces of the listed spectrum or interferogram kinds are offered as input.
    /// </summary>
    private static bool IsOkInputTrace(ITraceCollection traces, uint idx)
    {
      if (traces[idx].Empty)
        return false;
      ITraceData data = traces[idx].data;
      return data.IsInterferogram() || data.IsSpectrum() ||
        data.IsRawInterferogram() || data.IsOscilloscopeSampling() ||
        data.IsRawSpectrum();
    }

    ComboBox m_combo_CurveType;
    System.Windows.Forms.Label m_statusLabel;
    XAxisRange fitRange;
  }
}
