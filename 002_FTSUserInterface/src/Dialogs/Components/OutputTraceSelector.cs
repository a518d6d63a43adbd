/*
 * Lets a dialog pick which trace receives new data. It builds a combo-box list of existing traces
 * labelled by letter, plus a "New Trace" entry with index -1 when a user interface is present and
 * the collection has spare capacity. The initial selection is the first empty trace, otherwise -1
 * under that same condition, otherwise trace 0. SetContentsOfOutputTrace writes into the selected
 * trace, asking before it overwrites a non-empty one, or appends a trace when -1 is chosen. Every
 * write goes through SetData, which stores the data, updates dependent traces, shows the trace and
 * refreshes the graph when it can.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;
using RalleLin;
using RalleLin.Data;

namespace FTSUserInterface.Dialogs.Components
{
	internal sealed class OutputTraceSelector : NotifyPropertyChangeBase
	{
		private DisplayView _displayView;
		private ITraceCollection _traces;
		private int _selectedOutputTrace;
		private IUserInterface _userInterface;

		public OutputTraceSelector(ITraceCollection traces, DisplayView view)
			: this(traces, view, null)
		{
		}

		public OutputTraceSelector(ITraceCollection traces, DisplayView view, IUserInterface userInterface)
		{
			if (traces == null)
			{
				throw new ArgumentNullException("traces", "Cannot construct an output trace selector with a null trace collection!");
			}

			_traces = traces;
			_displayView = view;
			_userInterface = userInterface;

			// The list must be built before the initial selection, because the selection logic
			// relies on the same null and capacity check that decides whether -1 appears in the list.
			GenerateListOfOutputTraces();
			SetInitiallySelectedOutputTrace();
		}

		public IEnumerable<ComboBoxValueItem<int>> List { get; private set; }

		public int SelectedTraceIndex
		{
			get
			{
				return _selectedOutputTrace;
			}
			set
			{
				if (_selectedOutputTrace != value)
				{
					_selectedOutputTrace = value;
					NotifyPropertyChanged("SelectedTraceIndex");
				}
			}
		}

		public void SetContentsOfOutputTrace(ITrace newTrace)
		{
			if (SelectedTraceIndex >= 0)
			{
				// A non-negative selection names an existing trace.
				SetContentsOfExistingTrace((uint) SelectedTraceIndex, newTrace);
			}
			else
			{
				if (_traces.Number < _traces.MaximumCapacity)
				{
					// The new trace takes the index equal to the current trace count, so with 3
					// traces it becomes index 3; the count is raised before the data is written.
					uint newTraceIndex = (uint) _userInterface.NumberOfTraces;
					_userInterface.NumberOfTraces++;
					SetData(newTraceIndex, newTrace.data);
				}
				else
				{
					// This is reached when -1 is selected but the collection is already full.
					throw new InvalidOperationException(String.Format("Ouput trace number {0:D} is not a valid option", SelectedTraceIndex));
				}
			}
		}

		private void SetContentsOfExistingTrace(uint traceIndex, ITrace newTrace)
		{
			// An empty trace is overwritten without asking, but its previous state is still pushed
			// for undo.
			if (_traces[traceIndex].Empty)
			{
				_traces.PushUndo(traceIndex);
				SetData(traceIndex, newTrace.data);
			}
			else
			{
				// Without a user interface, replacement proceeds as if the user had answered Yes.
				DialogResult replace = (_userInterface == null) ? DialogResult.Yes : _userInterface.ShowMessageBox_WF("This will replace the contents of trace " + Trace.GetLetterStringFromIndex(traceIndex, _displayView) + ". Proceed?", "Replace contents of trace.", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
				if (replace == DialogResult.Yes)
				{
					_traces.PushUndo(traceIndex);
					SetData(traceIndex, newTrace.data);
				}
			}
		}

		private void SetData(uint selectedOutputTrace, ITraceData newTraceData)
		{
			// Graph notifications run only when the user interface also implements
			// ITraceLoadInterface.
			ITraceLoadInterface traceLoadInterface = _userInterface as ITraceLoadInterface;

			_traces.SetData(selectedOutputTrace, newTraceData);
			// Dependent traces are updated right after the data changes and before the trace is
			// shown.
			_traces.UpdateTracesDependingOn(selectedOutputTrace);
			_traces[selectedOutputTrace].Show = true;
			if (traceLoadInterface != null)
			{
				traceLoadInterface.OnRawTraceLoaded(selectedOutputTrace);
				traceLoadInterface.RefreshGraph(false, false);
			}
		}

		private void GenerateListOfOutputTraces()
		{
			List<ComboBoxValueItem<int>> newList = new List<ComboBoxValueItem<int>>();

			for (uint traceNumber = 0; traceNumber < _traces.Number; traceNumber++)
			{
				newList.Add(new ComboBoxValueItem<int>((int) traceNumber,
				                                       "Trace " + Trace.GetLetterStringFromIndex(traceNumber, _displayView)));
			}
			if ((_userInterface != null) && (_traces.Number < _traces.MaximumCapacity))
			{
				newList.Add(new ComboBoxValueItem<int>(-1, "New Trace"));
			}

			List = newList;
		}

		private void SetInitiallySelectedOutputTrace()
		{
			// The selection uses each trace's own Index, which is the value stored in the list
			// entries.
			foreach (ITrace trace in _traces.AllTraces())
			{
				if (trace.Empty)
				{
					SelectedTraceIndex = trace.Index;
					return;
				}
			}

			if ((_userInterface != null) && (_traces.Number < _traces.MaximumCapacity))
			{
				SelectedTraceIndex = -1;
			}
			else
			{
				SelectedTraceIndex = 0;
			}
		}
	}
}
