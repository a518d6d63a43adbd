/*
 * Builds a bindable list with one TraceListItem per trace in a collection, each tied to the same
 * display view. The constructor fills the list once. After that, a property change raised by any
 * item rebuilds the whole list from the collection and replaces AllTraces, so bindings receive a
 * new collection rather than edits to the old one.
 */
using System;
using System.Collections.ObjectModel;
using RalleLin;
using RalleLin.Data;
using System.ComponentModel;

namespace FTSUserInterface.Dialogs.Traces
{
    internal sealed class TraceCollectionInspectionViewModel : NotifyPropertyChangeBase
    {
        private ITraceCollection _traces;
        private DisplayView _view;
        private ObservableCollection<TraceListItem> _allTraces;

        public TraceCollectionInspectionViewModel(ITraceCollection traces, DisplayView view)
        {
            if (null == traces)
            {
                throw new ArgumentNullException("traces", "The trace collection cannot be null when trying to show the properties of all the traces!");
            }

            _traces = traces;
            _view = view;
            UpdateTracePropertiesList();
        }

        public ObservableCollection<TraceListItem> AllTraces
        {
            get
            {
                return _allTraces;
            }

            private set
            {
                _allTraces = value;
                NotifyPropertyChanged("AllTraces");
            }
        }

        /// <summary>
        /// Subscribes each new item before publishing the list, so a change on any item in the new
        /// list triggers another full rebuild.
        /// </summary>
        void UpdateTracePropertiesList()
        {
            var newTraceProperties = new ObservableCollection<TraceListItem>();
            foreach (ITrace trace in _traces)
            {
                var newItem = new TraceListItem(trace as Trace, _view);
                newItem.PropertyChanged += newItem_PropertyChanged;
                newTraceProperties.Add(newItem);
            }

            AllTraces = newTraceProperties;
        }

        void newItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTracePropertiesList();
        }
    }
}
