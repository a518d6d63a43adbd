/*
 * Drives a unit conversion panel for x-axis values such as wavelengths and wavenumbers. It
 * converts the input number from one unit into another using the chosen atmospheric conditions and
 * excitation wavelength, and writes the result or the conversion error into an answer box. The
 * base class holds the shared controls, formats the output and reads the input. SetupXAxisControls
 * must run first: it wires the controls, sets the defaults, and only then attaches the event
 * handlers, which all end in UpdateResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalleLin;
using Unit = RalleLin.Unit;

namespace FTSGUIController.MathDialog;

internal abstract class UnitConversionController_Helper
{
	protected NumericUpDown m_nud_Input;

	protected TextBox m_lbl_Answer;

	protected ComboBox m_cbFromUnit;

	protected ComboBox m_cbToUnit;

	protected NumericUpDown m_nud_ExcitationWL;

	protected Panel m_pnl_RamanShiftSettings;

	protected Panel m_pnl_AtmosphericSettings;

	/// <summary>
	/// Reads the answer box in the current culture first, and falls back to invariant parsing with
	/// commas turned into dots, so "1,5" still reads as 1.5. Text that fits neither, such as a
	/// conversion error message, makes double.Parse throw FormatException.
	/// </summary>
	public double OutputValue
	{
		get
		{
			double value = 0.0;
			double result;
			if (double.TryParse(m_lbl_Answer.Text, out value))
			{
				result = value;
				GC.KeepAlive(this);
			}
			else
			{
				result = double.Parse(m_lbl_Answer.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
				GC.KeepAlive(this);
			}
			return result;
		}
	}

	/// <summary>
	/// Shows a converted value in the answer box, in a form that OutputValue reads back.
	/// </summary>
	protected void DisplayResult(double result)
	{
		// "G10" keeps at most ten significant digits, written in the current culture that
		// OutputValue tries first.
		m_lbl_Answer.Text = result.ToString("G10");
	}

	/// <summary>
	/// Truncates the input to the control's decimal places instead of rounding. Example: with 3
	/// places, 1.23456 becomes floor(1234.56) = 1234, then 1.234.
	/// </summary>
	public virtual double InputValue
	{
		get
		{
			double value = (double)m_nud_Input.Value;
			double scaledValue = Math.Floor(Math.Pow(10.0, m_nud_Input.DecimalPlaces) * value);
			value = Math.Pow(10.0, -m_nud_Input.DecimalPlaces) * scaledValue;
			GC.KeepAlive(this);
			return value;
		}
	}
}
internal partial class UnitConversionController_XAxisUnits : UnitConversionController_Helper
{
	private ComboBox m_cb_AtmosphericConditions;

	protected AtmosphericEnvironment m_environment;

	private ToolTip m_tt_AtmosphericConditions;

	public void SetupXAxisControls(NumericUpDown nud_InputX, ComboBox cbFromUnitX, TextBox lbl_AnswerX, ComboBox cbToUnitX, ComboBox comboBox_AtmosphericConditions, NumericUpDown nud_ExcitationWL, Panel pnl_RamanShiftSettings, Panel pnl_AtmosphericSettings)
	{
		m_nud_Input = nud_InputX;
		m_cbFromUnit = cbFromUnitX;
		m_lbl_Answer = lbl_AnswerX;
		m_cbToUnit = cbToUnitX;
		m_cb_AtmosphericConditions = comboBox_AtmosphericConditions;
		m_nud_ExcitationWL = nud_ExcitationWL;
		m_pnl_RamanShiftSettings = pnl_RamanShiftSettings;
		m_pnl_AtmosphericSettings = pnl_AtmosphericSettings;
		m_tt_AtmosphericConditions = new ToolTip();
		// Both lists come from the units allowed in the spectrum view, and index 4 on the target
		// list requires that list to hold at least five units.
		m_cbFromUnit.Items.AddRange(XAxisUnits.AllowedXUnitInView(DisplayView.Spectrum));
		m_cbFromUnit.SelectedIndex = 0;
		m_cbToUnit.Items.AddRange(XAxisUnits.AllowedXUnitInView(DisplayView.Spectrum));
		m_cbToUnit.SelectedIndex = 4;
		m_pnl_RamanShiftSettings.Visible = false;
		m_nud_Input.DecimalPlaces = 10;
		m_nud_Input.Minimum = new decimal(0.0);
		m_nud_Input.Maximum = new decimal(1000000000000.0);
		m_nud_Input.Value = new decimal(632.816);
		m_nud_ExcitationWL.DecimalPlaces = 3;
		m_nud_ExcitationWL.Minimum = new decimal(0.0);
		m_nud_ExcitationWL.Maximum = new decimal(2000.0);
		decimal value = new decimal(FTSGUI.GlobalData.UserSettings().ExcitationWavelengthRaman_nm);
		// The saved excitation wavelength is used only if it lies strictly between the limits.
		// Example: 785 is kept, while 0 or 2000 become 0.
		m_nud_ExcitationWL.Value = ((!(m_nud_ExcitationWL.Minimum < value) || !(value < m_nud_ExcitationWL.Maximum)) ? new decimal(0.0) : value);
		m_cb_AtmosphericConditions.Items.Clear();
		// The order of these entries must match the index switches in the draw handler and in
		// cb_AtmosphericConditions_SelectedIndexChanged.
		m_cb_AtmosphericConditions.Items.AddRange(new object[3] { "NIST Atomic Spectra Database (15\u00b0C, 101.325kPa, 0% RH)", "IUPAC Standard Dry Air (0\u00b0C, 100kPa, 0% RH)", "ISO5011 (20\u00b0C, 101.3kPa, 50% RH)" });
		m_cb_AtmosphericConditions.SelectedIndex = 0;
		m_cb_AtmosphericConditions.DrawMode = DrawMode.OwnerDrawFixed;
		m_cb_AtmosphericConditions.DrawItem += m_cb_AtmosphericConditions_DrawItem;
		m_cb_AtmosphericConditions.DropDownClosed += m_cb_AtmosphericConditions_DropDownClosed;
		// The environment is set to match the initial selection (index 0), because setting
		// SelectedIndex earlier fired no handler.
		m_environment = AtmosphericEnvironment.NIST_ASD();
		// Handlers are attached only after every default is in place, so the SelectedIndex and
		// Value assignments above do not trigger conversions with a half-built state.
		m_nud_Input.ValueChanged += nud_InputX_ValueChanged;
		m_nud_ExcitationWL.ValueChanged += nud_InputX_ValueChanged;
		m_cbFromUnit.SelectedIndexChanged += OnUnitChanged;
		m_cbToUnit.SelectedIndexChanged += OnUnitChanged;
		m_cb_AtmosphericConditions.SelectedIndexChanged += cb_AtmosphericConditions_SelectedIndexChanged;
		UpdateResult();
	}

	/// <summary>
	/// Converts the input from the selected unit into the target unit at the selected
	/// atmospheric conditions and excitation wavelength.
	/// </summary>
	public virtual void UpdateResult()
	{
		Unit fromUnit = m_cbFromUnit.SelectedItem as Unit;
		Unit toUnit = m_cbToUnit.SelectedItem as Unit;
		try
		{
			// Only ConversionException is caught, and its message replaces the number in the
			// answer box. A missing selected unit would throw here instead.
			DisplayResult(toUnit.ConvertValueTo(InputValue, fromUnit, m_environment, (double)m_nud_ExcitationWL.Value));
		}
		catch (ConversionException ex)
		{
			m_lbl_Answer.Text = ex.Message;
		}
		GC.KeepAlive(this);
	}

	private void m_cb_AtmosphericConditions_DrawItem(object sender, DrawItemEventArgs e)
	{
		// Index -1 arrives when there is no item to paint, so nothing is drawn.
		if (e.Index < 0)
		{
			GC.KeepAlive(this);
			return;
		}
		string itemText = m_cb_AtmosphericConditions.GetItemText(m_cb_AtmosphericConditions.Items[e.Index]);
		e.DrawBackground();
		using (SolidBrush brush = new SolidBrush(e.ForeColor))
		{
			e.Graphics.DrawString(itemText, e.Font, brush, e.Bounds);
		}
		e.DrawFocusRectangle();
		// While an entry is highlighted in the open list, its description appears as a tooltip at
		// the bottom-right corner of that entry. Any other state hides the tooltip.
		if ((e.State & DrawItemState.Selected) != 0)
		{
			string text;
			switch (e.Index)
			{
			case 0:
				text = "Standard dry air as defined by E.R. Peck and K. Reeder (JOSA, 62, 958-962 (1972)).";
				break;
			case 1:
				text = "Standard dry air (as redefined in 1982) by International Union of Pure and Applied Chemistry (IUPAC).";
				break;
			case 2:
				text = "Standard conditions as defined in ISO5011:2020.";
				break;
			default:
				text = "";
				break;
			}
			Rectangle bounds = e.Bounds;
			int bottom = bounds.Bottom;
			bounds = e.Bounds;
			int right = bounds.Right;
			ComboBox control = m_cb_AtmosphericConditions;
			m_tt_AtmosphericConditions.Show(text, control, right, bottom);
		}
		else
		{
			m_tt_AtmosphericConditions.Hide(m_cb_AtmosphericConditions);
		}
		GC.KeepAlive(this);
	}

	private void m_cb_AtmosphericConditions_DropDownClosed(object sender, EventArgs e)
	{
		m_tt_AtmosphericConditions.Hide(m_cb_AtmosphericConditions);
		// Moves focus off the closed combo box onto its settings panel.
		m_pnl_AtmosphericSettings.Focus();
		GC.KeepAlive(this);
	}

	private void OnUnitChanged(object sender, EventArgs e)
	{
		UpdateVisibilityOfAtmosphericConditions();
		Unit fromUnit = m_cbFromUnit.SelectedItem as Unit;
		Unit toUnit = m_cbToUnit.SelectedItem as Unit;
		RamanWavenumber ramanShift = new RamanWavenumber();
		// The excitation wavelength panel appears only when either side of the conversion is a
		// Raman shift.
		m_pnl_RamanShiftSettings.Visible = fromUnit.Equals(ramanShift) || toUnit.Equals(ramanShift);
		UpdateResult();
	}

	private void nud_InputX_ValueChanged(object sender, EventArgs e)
	{
		UpdateResult();
	}

	private void cb_AtmosphericConditions_SelectedIndexChanged(object sender, EventArgs e)
	{
		switch (m_cb_AtmosphericConditions.SelectedIndex)
		{
		// Index 0 and any unexpected index, including -1, fall back to the NIST environment.
		default:
			m_environment = AtmosphericEnvironment.NIST_ASD();
			break;
		case 1:
			m_environment = AtmosphericEnvironment.STP_IUPAC();
			break;
		case 2:
			m_environment = AtmosphericEnvironment.ISO5011();
			break;
		}
		UpdateResult();
	}

	private void UpdateVisibilityOfAtmosphericConditions()
	{
		Unit fromUnit = m_cbFromUnit.SelectedItem as Unit;
		Unit toUnit = m_cbToUnit.SelectedItem as Unit;
		NanometersAir airWavelength = new NanometersAir();
		bool fromIsAir = fromUnit.Equals(airWavelength);
		bool toIsAir = toUnit.Equals(airWavelength);
		// Atmospheric conditions matter only when exactly one side is an air wavelength. Air to
		// vacuum shows them, while air to air or neither hides them.
		m_cb_AtmosphericConditions.Enabled = fromIsAir != toIsAir;
		m_pnl_AtmosphericSettings.Visible = fromIsAir != toIsAir;
		GC.KeepAlive(this);
	}
}
