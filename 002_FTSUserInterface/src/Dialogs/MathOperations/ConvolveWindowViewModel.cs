/*
 * Keeps the convolution dialog's state and writes three fixed slots of the working trace
 * collection: input at 0, result at 1 and kernel at 2. Changing the selected input trace, the
 * kernel type or the kernel width calls RecalculateConvolution. That method copies the input,
 * builds a kernel from its data, runs the Convolve operation into slot 1, converts units, raises
 * OnTracesUpdated and saves the dialog configuration. SaveResult copies slot 1 into the chosen
 * output trace and raises OnResultSaved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml.Linq;
using DataPlot;
using FTSUserInterface.Dialogs.Components;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;
using RalleLin.XML;
using FTSUserInterface.Controllers;

namespace FTSUserInterface.Dialogs.MathOperations
{
	internal sealed class ConvolveWindowViewModel : NotifyPropertyChangeBase, IConfigurableComponent
	{
		private ITraceCollection _inputTraces = null;
		private ITraceCollection _traces = null;
		private DisplayView _view;
		private const string XML_KernelType = "KernelTyp";
		private const string XML_KernelWidth = "KernelWidth";

		private bool _showKernel;
		private string _selectedKernelType = null;
		private double _parameter1;

		private const string GaussName = "Gauss";
		private const string SincName = "Sinc";

		private const int InputTraceIndex = 0;
		private const int OutputTraceIndex = 1;
		private const int KernelTraceIndex = 2;

		public ConvolveWindowViewModel(ITraceCollection inputTraces, ITraceCollection intermediateTraces, DisplayView view, IUserInterface userInterface)
		{
			if (inputTraces == null)
				throw new ArgumentNullException("inputTraces", "The input trace collection must not be null when creating a convolution window.");

			if (intermediateTraces == null)
				throw new ArgumentNullException("intermediateTraces", "Cannot create a working math window with a null trace collection.");

			if (userInterface == null)
				throw new ArgumentNullException("userInterface", "Cannot create a working math window without an IUserInterface.");

			_inputTraces = inputTraces;
			_traces = intermediateTraces;
			_view = view;

			// _showKernel is already false, so this assignment changes nothing and raises no
			// event.
			ShowKernel = false;
			InputTraces = new InputTraceSelector(_view);
			InputTraces.PropertyChanged += InputTraces_PropertyChanged;
			OutputTraces = new OutputTraceSelector(_inputTraces, _view, userInterface);
			// The setter recalculates, but _selectedKernelType is still null here, so
			// GenerateKernel returns null and the call returns early. This stays true while the
			// input list is filled below.
			KernelParameter = 5;
			SetupPossibleInputSpectra();
			// Sets the kernel field directly to Gauss without recalculating;
			// DialogConfiguration.Load may then replace it and the width through the Configuration
			// setter.
			SetupPossibleKernels();
			DialogConfiguration.Load(this);

			RecalculateConvolution();
		}

		public ICommand SaveResult
		{
			get
			{
				// A new command is created on each read; it can run only when the result slot
				// holds data.
				return new RelayCommand(SaveConvolutionResult, CanSaveConvolutionResult);
			}
		}

		public XElement Configuration
		{
			get
			{
				RalleLin.XML.DialogConfiguration config = new RalleLin.XML.DialogConfiguration(this.GetType().Name);
				config.Add(XML_KernelType, SelectedKernel);
				config.Add(XML_KernelWidth, KernelParameter);
				return (XElement)config;
			}
			// A null element is ignored. Each key that is present goes through its property
			// setter, so loading can trigger recalculations.
			set
			{
				if (value == null)
					return;

				RalleLin.XML.DialogConfiguration config = new RalleLin.XML.DialogConfiguration(value);
				if (config.ContainsValue(XML_KernelType))
					SelectedKernel = config.GetValue(XML_KernelType);

				if (config.ContainsValue(XML_KernelWidth))
					KernelParameter = config.GetValue<double>(XML_KernelWidth);
			}
		}

		/// <summary>
		/// The empty default handlers let the events be raised with no subscriber attached.
		/// </summary>
		public event EventHandler OnTracesUpdated = delegate { };
		public event EventHandler OnResultSaved = delegate { };

		public InputTraceSelector InputTraces { get; private set; }

		private void InputTraces_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change of the selected trace recalculates, but every change refreshes
			// XAxisUnit.
			if (e.PropertyName.Equals("SelectedTrace"))
				RecalculateConvolution();

			NotifyPropertyChanged("XAxisUnit");
		}

		private void SetupPossibleInputSpectra()
		{
			InputTraces.ClearTraceList();
			foreach (ITrace trace in _inputTraces.NonEmptyTraces())
				InputTraces.AddTrace(trace);
			InputTraces.SelectedIndex = 0;
		}

		public OutputTraceSelector OutputTraces { get; private set; }
		public IEnumerable<ComboBoxStringItem> KernelList { get; private set; }

		public bool ShowKernel
		{
			get { return _showKernel; }
			set
			{
				if(_showKernel != value)
				{
					_showKernel = value;
					// An empty kernel slot only stores the flag; DisplayKernelTrace applies it on
					// the next recalculation.
					if (!_traces[KernelTraceIndex].Empty)
					{
						_traces[KernelTraceIndex].Show = _showKernel;
						OnTracesUpdated(this, EventArgs.Empty);
					}
				}
			}
		}

		public string SelectedKernel
		{
			get { return _selectedKernelType; }
			set
			{
				// Assigning the current type again does not recalculate.
				if (!value.Equals(_selectedKernelType))
				{
					_selectedKernelType = value;
					RecalculateConvolution();
				}
			}
		}

		public double KernelParameter
		{
			get { return _parameter1; }
			set
			{
				// Recalculates on every assignment, even when the value is the same.
				_parameter1 = value;
				RecalculateConvolution();
			}
		}

		public string XAxisUnit
		{
			get
			{
				if(InputTraces != null &&
				   InputTraces.SelectedTrace != null)
				    return InputTraces.SelectedTrace.DisplayedXAxisUnit().ToString();
				return string.Empty;
			}
		}

		private void SetupPossibleKernels()
		{
			KernelList = new ComboBoxStringItem[]
			{
				new ComboBoxStringItem(GaussName, "Gaussian"),
				new ComboBoxStringItem(SincName, SincName)
			};
			_selectedKernelType = GaussName;
		}

		private TraceData GenerateKernel(ITrace inputTrace)
		{
			// A null type means the kernel list is not set up yet, so no kernel can be built.
			if (_selectedKernelType == null)
				return null;

			var generator = new ConvolutionKernelGenerator(inputTrace.data);
			double param = KernelParameter;
			// Any name other than the Sinc name produces a Gaussian kernel.
			if (_selectedKernelType.Equals(SincName))
				return generator.GenerateKernel(ConvolutionKernelType.Sinc, new [] { param });
			return generator.GenerateKernel(ConvolutionKernelType.Gauss, new [] { param });
		}

		private void RecalculateConvolution()
		{
			var inputTrace = InputTraces.SelectedTrace;
			var kernel = GenerateKernel(inputTrace);
			if (kernel == null)
				return; // not possible to recalculate at the moment

			// The input slot is replaced before convolving. If the operation throws
			// CalculationFailureException, the result and kernel slots keep their earlier
			// contents, no update is raised and the configuration is not saved.
			DisplayInputTrace(inputTrace);

			var convolver = new RalleLin.TraceMath.Convolve(kernel);
			convolver.SetInput(InputTraceIndex, _view);
			convolver.SetOutput(OutputTraceIndex, _view);
			try
			{
				convolver.DoOperation(new TraceMathSettings(_traces, _view));
				DisplayResultTrace(inputTrace);
				DisplayKernelTrace(kernel, inputTrace);

				OnTracesUpdated(this, EventArgs.Empty);
				// Saving after each successful run stores the current type and width.
				DialogConfiguration.Save(this);
			}
			catch (CalculationFailureException)
			{
			}
		}

		private void DisplayInputTrace(ITrace inputTrace)
		{
			// A clone of the input data, not the data itself, is placed in slot 0.
			_traces.SetData(InputTraceIndex, inputTrace.data.Clone());
			_traces[InputTraceIndex].Show = true;
			_traces[InputTraceIndex].Name = "Input";
			_traces[InputTraceIndex].Color = ColorController.DefaultTraceColor(InputTraceIndex);
		}

		private void DisplayKernelTrace(TraceData kernel, ITrace inputTrace)
		{
			// The kernel is converted to the input's displayed x unit and y scaling so it shares
			// the plot's axes. It is drawn against the left axis.
			kernel.ConvertUnits(inputTrace.DisplayedXAxisUnit(), inputTrace.DisplayedYAxisUnit().Scaling, inputTrace.DisplayedYAxisUnit().PowerMode);
			_traces.SetData(KernelTraceIndex, kernel);
			_traces[KernelTraceIndex].Show = ShowKernel;
			_traces[KernelTraceIndex].Axis = PlotAxis.Left;
			_traces[KernelTraceIndex].Name = "Kernel";
			_traces[KernelTraceIndex].Color = ColorController.DefaultTraceColor(KernelTraceIndex);
		}

		private void DisplayResultTrace(ITrace inputTrace)
		{
			_traces[OutputTraceIndex].Show = true;
			// The result is converted to the input's displayed units, and its y data to the
			// displayed y unit, so it overlays the input.
			_traces[OutputTraceIndex].data.ConvertUnits(inputTrace.DisplayedXAxisUnit(), inputTrace.DisplayedYAxisUnit().Scaling, inputTrace.DisplayedYAxisUnit().PowerMode);
			_traces[OutputTraceIndex].data.ConvertYAxisDataTo(inputTrace.DisplayedYAxisUnit());
			_traces[OutputTraceIndex].Name = "Result";
			_traces[OutputTraceIndex].Color = ColorController.DefaultTraceColor(OutputTraceIndex);
		}

		private void SaveConvolutionResult()
		{
			OutputTraces.SetContentsOfOutputTrace(_traces[OutputTraceIndex]);
			OnResultSaved(this, EventArgs.Empty);
		}

		private bool CanSaveConvolutionResult()
		{
			return !_traces[OutputTraceIndex].Empty;
		}
	}
}
