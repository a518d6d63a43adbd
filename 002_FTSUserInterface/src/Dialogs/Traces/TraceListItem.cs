/*
 * List row for one trace in a given display view. It exposes read-only text for the trace's
 * letter, name, spectrum type and units. It also offers a command that opens a dialog to set the
 * spectrum type, the x and y units and the name.
 */
using RalleLin.Data;

namespace FTSUserInterface.Dialogs.Traces
{
    using System;
    using System.Windows.Input;
    using RalleLin;
    using Trace = RalleLin.Data.Trace;

    internal sealed class TraceListItem : NotifyPropertyChangeBase
    {
        private readonly Trace _contents;

        private readonly DisplayView _view;

        public TraceListItem(Trace item, DisplayView view)
        {
            if (item == null)
                throw new ArgumentNullException("item", "Cannot show the properties of a null Trace!");

            _contents = item;
            _view = view;
        }

        public ICommand EditTraceProperty
        {
            // The command can run only when EditTraceProperties reports array-backed trace data.
            get { return new RelayCommand(ShowEditTracePropertiesDialog, EditTraceProperties); }
        }

        public string Identifyer
        {
            // The int index is cast to uint for the letter lookup.
            get { return Trace.GetLetterStringFromIndex((uint)_contents.Index, _view); }
        }

        public int Index
        {
            get { return _contents.Index; }
        }

        public string Name
        {
            get { return _contents.Name; }
        }

        public string Type
        {
            get { return _contents.Spectrum.Type.ToString(); }
        }

        public string XAxisUnit
        {
            get { return _contents.DisplayedXAxisUnit().ToString(); }
        }

        public string YAxisUnit
        {
            get { return _contents.DisplayedYAxisUnit().ToString(); }
        }

        private bool EditTraceProperties()
        {
            return _contents.data is TraceDataWithArray;
        }

        private void ShowEditTracePropertiesDialog()
        {
            TraceDataWithArray tmpTrace = _contents.data as TraceDataWithArray;

            SpectrumBase spectrum = _contents.Spectrum as SpectrumBase;

            var vm = new SetSpectrumUnitsDialogViewModel(spectrum, true);

            var dlg = new SetSpectrumUnitsDialog(vm);

            if (dlg.ShowDialog() == true)
            {
                // After OK, the type, units and name chosen in the dialog view model are written
                // back in turn.
                spectrum.Type = vm.SelectedType;
                tmpTrace.ReinterpretXAxisUnit(vm.SelectedXAxisUnit);
                tmpTrace.ReinterpretYAxisUnit(vm.SelectedYAxisUnit);
                _contents.Name = vm.SelectedName;
                // Only Name is announced as changed, so bound Type and unit texts refresh only
                // when the row is re-read.
                this.NotifyPropertyChanged("Name");
            }
        }
    }
}
