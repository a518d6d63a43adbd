/*
 * Generates a blackbody spectrum at a user-chosen temperature and writes it into a chosen output
 * trace, optionally rescaled to match another trace. Instead of the base operator pipeline,
 * DoTraceMath shows the dialog, configures the shared generator's x axis, generates, scales and
 * stores the result, then posts its own status message. The temperature persists through the
 * Configuration element, which is read from the settings before the dialog opens and written back
 * after OK. Trace choices in the dialog are positions in m_traceWithXAxisData, which maps them to
 * real trace indices.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace FTSGUI
{
	using RalleLin;
	using RalleLin.Data;
	using RalleLin.Physics;

	using RalleLin.TraceMath;
	using RalleLin.XML;

	class BlackBodySpectrumGenerationController
		: ManualTraceMathManipulationController_TraceXData
	{
		#region 2-Parameter interface
		/// <summary>
		/// Starts at the allowed minimum, so an unconfigured controller already holds a valid
		/// temperature.
		/// </summary>
		protected double m_temperature = 200;
        /// <summary>
        /// Clamps to the range given by GetMinimumTemperature and GetMaximumTemperature, for
        /// example 50 becomes 200 and 30000 becomes 20000.
        /// </summary>
        public double Temperature_K { get { return m_temperature; } set { m_temperature = Math.Min(Math.Max(value, GetMinimumTemperature()), GetMaximumTemperature()); } }
		#endregion

		public XElement Configuration
		{
			get
			{
				// Only the temperature is stored; the x-axis and trace choices are not part of the
				// saved configuration.
				DialogConfiguration root = new DialogConfiguration("BlackBodySpectrumGenerationController");
				root.Add("Temperature", m_temperature);
				return (XElement)root;
			}
			set
			{
				// An invalid element is ignored, and a missing "Temperature" value leaves the
				// current temperature unchanged; a present value goes through Temperature_K and is
				// clamped.
				DialogConfiguration doc = new DialogConfiguration(value);
				if (!doc.IsValid)
					return;
				if (doc.ContainsValue("Temperature"))
					Temperature_K = doc.GetValue<double>("Temperature");
			}
		}

        public double GetMinimumTemperature() { return 200; }
        public double GetMaximumTemperature() { return 20000; }

        /// <summary>
        /// With an empty active trace, the default range is 900 to 2500 nm (vacuum) converted to
        /// the current x-axis unit, and Min/Max pick the ends because the conversion can reverse
        /// their order. The third argument is the same double.MaxValue that
        /// SetXAxisDataOption_EvenSampling uses when no Raman excitation wavelength is available.
        /// </summary>
        public double GetDefaultXMin() { return (m_traces.ActiveTrace().Empty ? Math.Min(m_settings.xAxisUnit.ConvertValueTo(900.0, Unit.Create(Unit.nmVac), double.MaxValue), m_settings.xAxisUnit.ConvertValueTo(2500.0, Unit.Create(Unit.nmVac), double.MaxValue)) : m_traces.ActiveTrace().data.XMin); }
        public double GetDefaultXMax() { return (m_traces.ActiveTrace().Empty ? Math.Max(m_settings.xAxisUnit.ConvertValueTo(900.0, Unit.Create(Unit.nmVac), double.MaxValue), m_settings.xAxisUnit.ConvertValueTo(2500.0, Unit.Create(Unit.nmVac), double.MaxValue)) : m_traces.ActiveTrace().data.XMax); }

		#region IO with BlackbodyGenerator
		/// <summary>
		/// The Raman excitation wavelength of a non-empty active trace is passed to the generator
		/// with the range, so it can convert the current x-axis unit.
		/// </summary>
		public void SetXAxisDataOption_EvenSampling(double xMin, double xMax, uint nDataPoints)
		{
			double rayleighWl = double.MaxValue;
			if(!m_traces.ActiveTrace().Empty)
			{
				ITraceData activeTrace = m_traces.ActiveTrace().data;
				rayleighWl = activeTrace.ExcitationWavelengthRaman;
			}
			m_generator.SetXAxisValues(xMin, xMax, (int)nDataPoints, m_settings.xAxisUnit, rayleighWl);
		}
		public void SetXAxisDataOption_SameAsTrace(int selectedTrace_FromPossibleXSourceTraces)
		{
			// The dialog index is a position in m_traceWithXAxisData, not a trace index. The cast
			// throws if the trace data is not array-backed, and Run reports that as a failure.
			TraceDataWithArray srcTrace = (TraceDataWithArray)m_traces.GetTrace(m_traceWithXAxisData[selectedTrace_FromPossibleXSourceTraces]).data;
			m_generator.SetXAxisValues(srcTrace);
			// The source trace's resolution is copied along with its x values.
			m_generator.SetResolution(srcTrace.GetSpectrum().Resolution);
		}
		#endregion

		#region virtuals

		protected override void DoTraceMath()
		{
			// Input is read before CheckInputData, the reverse of the base order, and no undo
			// entry is pushed before the output trace is overwritten.
			GetUserInput();
			CheckInputData();

			TraceData_Spectrum spectrum = m_generator.GenerateBlackbodySpectrum(m_temperature);
			// A negative index means the user chose no scaling trace.
			if (m_scaleOutputToTrace >= 0)
			{
				ScaleTraceTo scaleTo = new ScaleTraceTo();
				scaleTo.ModelTrace = m_traces.GetTrace(m_traceWithXAxisData[m_scaleOutputToTrace]).data;
				scaleTo.UseDisplayedData = true;
				// The spectrum is both input and output, so it is rescaled in place.
				scaleTo.SetInput((ITraceData)spectrum);
				scaleTo.SetOutput((ITraceData)spectrum);
				scaleTo.DoOperation(new TraceMathSettings(null, m_view));
			}
			m_outputTraceHelper.SetDataOfOutputTrace((TraceData)spectrum);
			
			GenerateSuccessStatusMessage();
			m_gui.ShowStatusMessage(m_statusMessage);
		}

		protected override void CheckInputData()
		{
			#region Generator-Interface checks
			#endregion
		}

		protected override void GetUserInput()
		{
			if (m_settings != null)
			{
				var config = m_settings.GetDialogConfiguration(GetType());
				// Loads the stored temperature before the dialog is filled, so the dialog opens
				// with the last used value.
				Configuration = config;
			}
			BlackBodySpectrumDialog dialog = new BlackBodySpectrumDialog();
			m_outputTraceHelper = new FTSUserInterface.Controllers.Helpers.OutputTraceSelector(m_traces, m_view, m_gui as IUserInterface, dialog as FTSUserInterface.Dialogs.IDialogWithOutputTraceSelection);
			
			dialog.Temperature_K = m_temperature;
			dialog.Minimum_Temperature_K = 200.0d;
			dialog.Maximum_Temperature_K = 20000.0d;

			dialog.m_tracesWithXAxisData = ListPossibleXSourceTraces();
			dialog.m_xAxisUnitText = RalleLin.Formatting.NumberFormat.FormatUnit(m_settings.xAxisUnit);
			dialog.m_default_xMin = GetDefaultXMin();
			dialog.m_default_xMax = GetDefaultXMax();

			// Any result other than OK ends the run through OperationCanceledException, which Run
			// turns into an empty status message.
			if (DialogResult.OK != dialog.ShowDialog()) throw new OperationCanceledException();

			Temperature_K = dialog.Temperature_K;
			m_outputTrace = (uint)dialog.SelectedTraceItem;
			// Custom samples the user's range evenly; every other option copies the x axis of the
			// selected trace.
			switch(dialog.XAxisOption)
			{
				case XAxisOptionForCalculation.Custom:
					SetXAxisDataOption_EvenSampling(dialog.SelectedXAxis_Min, dialog.SelectedXAxis_Max, dialog.SelectedXAxis_Length);
					break;
				default:
					SetXAxisDataOption_SameAsTrace((int)dialog.SelectedXAxisTraceIndex);
					break;
			}
			m_scaleOutputToTrace = dialog.SelectedScaleTraceIndex;

			if (m_settings != null)
			{
				// Stored only after OK, so a cancelled dialog leaves the saved temperature
				// unchanged.
				m_settings.StoreDialogConfiguration(GetType(), Configuration);
			}
		}

		protected override void GenerateSuccessStatusMessage()
		{
			m_statusMessage = string.Format("Blackbody spectrum generated successfully.");
		}

		protected override void GenerateFailureStatusMessage(Exception e)
		{
			m_statusMessage = string.Format("Blackbody spectrum generation failed: {0:S}.", e.Message);
		}

		protected override Operation GetOperator()
		{
			// DoTraceMath here never calls GetOperator, so this is reached only by a direct call.
			throw new NotSupportedException("BlackBodySpectrumGenerationController::GetOperator is not implemented. ");
		}

		#endregion

		/// <summary>
		/// One generator lives for the whole controller; the x-axis values set during GetUserInput
		/// stay in it until the next run sets them again.
		/// </summary>
		protected readonly BlackbodySpectrumGenerator m_generator = new BlackbodySpectrumGenerator();
		protected FTSUserInterface.Controllers.Helpers.OutputTraceSelector m_outputTraceHelper;
		/// <summary>
		/// Position in m_traceWithXAxisData of the trace to scale to, or negative for none.
		/// </summary>
		int m_scaleOutputToTrace;
	}
}
