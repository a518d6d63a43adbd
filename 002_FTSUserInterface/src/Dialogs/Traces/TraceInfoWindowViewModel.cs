/*
 * View model for a window that shows information on one trace, chosen by its index in a trace
 * collection. It listens for change events on the collection. Changes to its own index are passed
 * to a timer controller, whose Update event rebuilds the property list when the trace data's
 * timestamp changes. The list is grouped through a WPF CollectionView, on the window's dispatcher
 * once RegisterWindow has supplied one. Edits to the name, comment and y-axis unit go straight to
 * the trace and raise OnTracePropertyChanged.
 */
using FTSUserInterface.Controllers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using RalleLin;
using RalleLin.Data;
using RalleLin.Plugins;
using RalleLin.Settings;
using RalleLin.Threading;
using Trace = RalleLin.Data.Trace;

namespace FTSUserInterface.Dialogs.Traces
{
    public class TraceInfoWindowViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Members

        private readonly IDeviceManagerWithPlugins _deviceManagerWithPlugins;

        private ITraceCollection _traceCollection;

        private ITraceInfoGenerator _infoGenerator;

        /// <summary>
        /// Replaced as a whole list on each rebuild, never changed in place, so the grouping view
        /// has to be fetched again after every rebuild.
        /// </summary>
        private IList<TraceInfoPropertyEntry> _properties;

        /// <summary>
        /// Null until the first grouping; RegisterWindow uses that to run the first grouping once
        /// it has a dispatcher.
        /// </summary>
        private CollectionView _view;

        /// <summary>
        /// Null after Dispose, which makes OnUpdateTrace ignore further collection events.
        /// </summary>
        private TimedUpdateController _timer;

        private bool _isDisposed;

        private UserExperienceLevel _userExperienceLevel;

        private string _title;

        private ITraceInfoWindow _window;

        /// <summary>
        /// Timestamp of the trace data the current list was built from; a differing timestamp
        /// triggers a rebuild.
        /// </summary>
        private DateTime _lastTimeStamp;

        #endregion

        #region Events

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (a, b) => { };

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        //When changing a property of a given trace, this event is called.
        public event EventHandler<TraceChangeEventArgs> OnTracePropertyChanged = (a, b) => { };

        #endregion

        #region Constructors

        public TraceInfoWindowViewModel(ITraceCollection traces, uint traceIdx,
            DisplayView view,
            UserExperienceLevel userExperienceLevel, IDeviceManagerWithPlugins deviceManagerWithPlugins)
        {
            if (traces == null)
                throw new ArgumentNullException("traces", "The trace collection cannot be null when creating a TraceInfoWindowViewModel.");

            // Valid indices run from 0 to Number - 1, for example 0 to 2 for three traces.
            if (traceIdx >= traces.Number)
                throw new ArgumentException("The trace index cannot be greater or equal to the number of traces when creating a TraceInfoWindowViewModel.", "traceIdx");
                  
            _traceCollection = traces;
            // Unsubscribed only when the registered window reports that it has closed, not in
            // Dispose.
            _traceCollection.OnChangeTrace += OnUpdateTrace;

            this.View = view;
            this.Index = traceIdx;

            _deviceManagerWithPlugins = deviceManagerWithPlugins;
            
            _title = string.Empty;
            _userExperienceLevel = userExperienceLevel;

            _timer = new TimedUpdateController(100);
            _timer.Update += OnTimedUIUpdate;
            _isDisposed = false;
            // At this point no dispatcher is set, so the first grouping runs on the constructing
            // thread, and an unknown view makes the title code throw out of the constructor.
            RebuildPropertiesList(); // Needs Trace to have been set!
        }
        
        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TraceInfoWindowViewModel()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the managed path disposes the timer; both paths set the flag so that later calls
        /// return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            if (disposing)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }

            _isDisposed = true;
        }
        #endregion

        #region Properties
        public Dispatcher ThreadDispatcher { get; set; }

        public ITrace Trace
        {
            // Looked up on every access, so if another trace moves into this index, the view model
            // follows that trace.
            get { return _traceCollection[Index]; }
        }

        public DisplayView View { get; private set; }
        public uint Index { get; private set; }

        public UserExperienceLevel UserExpLevel
        {
            get { return _userExperienceLevel; }
        }

        public string Name
        {
            get { return Trace.Name; }
            set
            {
                // The event is raised only when the text actually changes; string.Equals here
                // compares ordinally.
                if (!string.Equals(Trace.Name, value))
                {
                    Trace.Name = value;
                    this.OnTracePropertyChanged(this, new TraceChangeEventArgs(Index));
                }
            }
        }

        public string UpdateOption
        {
            get
            {
                return Trace.GetUpdateOptionString(); 
            }
        }
        
        public string Comment
        {
            get { return Trace.Comment; }
            set
            {
                if (!string.Equals(Trace.Comment, value))
                {
                    Trace.Comment = value;
                    this.OnTracePropertyChanged(this, new TraceChangeEventArgs(Index));
                }
            }
        }

        public string Title
        {
            get { return _title; }
            private set
            {
                // Null is ignored, and _title starts as an empty string, so the Equals call never
                // sees a null receiver.
                if (value != null && !_title.Equals(value))
                {
                    _title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public IEnumerable<TraceInfoPropertyEntry> Properties
        {
            get { return _properties; }
        }

        #endregion Properties

        #region Trace Properties

        public Unit TraceYAxisUnit
        {
            get
            {
                return Trace.data.GetYAxisUnit();
            }
            set
            {
                if (value != Trace.data.GetYAxisUnit())
                {
                    Trace.data.ReinterpretYAxisUnit(value);
                    // Rebuilds the list at the Basic level from the generator alone, then regroups
                    // it before telling listeners.
                    this._properties = _infoGenerator.ListProperties(Trace, UserExperienceLevel.Basic);
                    this.InvokeUpdateOfGroups();
                    
                    this.OnTracePropertyChanged(this, new TraceChangeEventArgs(Index, "YAxisUnit"));
                }
            }
        }

        #endregion

        #region Input Commands

        public ICommand ChangeYAxisUnit
        {
            // Returns a new RelayCommand on each read.
            get { return new RelayCommand(OnUserChangeYAxisUnit); }
        }

        public void OnUserChangeYAxisUnit()
        {

            // The dialog gets typeof(YAxisUnit) when the current unit is one, otherwise
            // typeof(Unit), together with the current unit.
            UnitSelectionDialog dialog = new UnitSelectionDialog(TraceYAxisUnit is YAxisUnit ? typeof(YAxisUnit) : typeof(Unit), TraceYAxisUnit);

            bool? selection = dialog.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true applies the chosen unit.
            if (selection != null && selection == true)
            {
                this.TraceYAxisUnit = dialog.SelectedUnit;
            }

        }

        #endregion

        #region Events
        private void OnTimedUIUpdate(object source, EventArgs e)
        {
            this.RebuildPropertiesList();
        }
        #endregion

        #region Window Control

        /// <summary>
        /// Checks if we are still alive and tends to our properties and updates.
        /// </summary>
        /// <param name="window"></param>
        public void RegisterWindow(ITraceInfoWindow window)
        {
            // Detaches from the old window before the new one is attached, so passing null just
            // detaches.
            if (null != _window)
            {
                _window.CloseCallback -= window_CloseCallback;
            }

            _window = window;
            if (null != _window)
            {
                _window.CloseCallback += window_CloseCallback;
                Window largeWindow = _window as Window;
                if (largeWindow != null)
                {
                    // The dispatcher comes only from a WPF Window; other ITraceInfoWindow
                    // implementations leave it unset.
                    ThreadDispatcher = largeWindow.Dispatcher;

                    if (_view == null)
                        InvokeUpdateOfGroups();
                }
            }
        }

        private void window_CloseCallback(object sender, EventArgs e)
        {
            // After the window closes, trace updates stop reaching the timer, though the timer
            // itself stays alive until Dispose.
            _traceCollection.OnChangeTrace -= OnUpdateTrace;
            _window = null;
        }

        /// <summary>
        /// Checks if the window is open or not.
        /// </summary>
        /// <returns>True if open, false if not</returns>
        public bool IsShowing()
        {
            return _window != null;
        }

        /// <summary>
        /// Closes the Window if it is open.
        /// </summary>
        public void Close()
        {
            if (_window != null)
            {
                _window.CloseWindow();
            }
        }

        #endregion

        #region Build properties

        private bool IsUpdateOfThisTrace(TraceUpdateEventArgs e)
        {
            return e.Index == this.Index;
        }

        private void OnUpdateTrace(object sender, TraceUpdateEventArgs e)
        {
            if (_timer == null)
                return;

            if (this.IsUpdateOfThisTrace(e))
            {
                // Events for other indices are dropped; the controller decides when Update fires,
                // which rebuilds the list.
                _timer.NotifyOfUpdate();
            }
        }

        private void InvokeUpdateOfGroups()
        {
            // Off the UI thread with a dispatcher, the grouping is queued asynchronously;
            // otherwise it runs at once on the current thread, even off the UI thread when no
            // dispatcher is set.
            if (!ThreadUtils.IsUiThread && ThreadDispatcher != null)
            {
                ThreadDispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateGrouping();
                }));
            }
            else
            {
                UpdateGrouping();
            }
        }

        private void RebuildPropertiesList()
        {
            // The generator is kept while it reports that it can handle the current trace, and it
            // is recreated when the trace at this index no longer matches.
            if (_infoGenerator == null || !_infoGenerator.IsGeneratorFor(Trace))
            {
                _infoGenerator = TraceInfoGeneratorFactory.Create(Trace, _deviceManagerWithPlugins);
            }
            
            // The title is refreshed on every call, while the list is rebuilt only the first time
            // or when the data timestamp has changed.
            UpdateTitle();

            if (_properties == null || _lastTimeStamp != Trace.data.TimeStamp)
            {
                this._lastTimeStamp = Trace.data.TimeStamp;
                List<TraceInfoPropertyEntry> customPropertyEntries = GetCustomProperties(Trace.data.GetDisplayedSpectrum());
                // Plugin-supplied fields are added after the generator's entries.
                this._properties = _infoGenerator.ListProperties(Trace, UserExpLevel).Concat(customPropertyEntries).ToList();
                InvokeUpdateOfGroups();
            }
        }
        
        private List<TraceInfoPropertyEntry> GetCustomProperties(ISpectrum spectrum)
        {
            ISpectrumDevicePlugin spectrumPlugin = _deviceManagerWithPlugins.GetSpectrumPluginForIdentifier(spectrum.SeriesIdentifier);
            // The plugin is found by the spectrum's series identifier. A missing plugin or a null
            // field set gives an empty list, and each key and value pair becomes an entry in the
            // Other group.
            return spectrumPlugin?.GetCustomTraceInfoFields(spectrum)?.ToList().Select((KeyValuePair<string,string> f) => { return new TraceInfoPropertyEntry(f.Key, f.Value, PropertyGroupType.Other); }).ToList() ?? new List<TraceInfoPropertyEntry>();
        }

        private void UpdateGrouping()
        {
            // Fetches the default view of the current list instance and groups it again by each
            // entry's Group property, then tells the UI that Properties has changed.
            _view = (CollectionView)CollectionViewSource.GetDefaultView(_properties);
            _view.GroupDescriptions.Clear();
            _view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            NotifyPropertyChanged("Properties");
        }

        private void UpdateTitle()
        {
            StringBuilder titleBuilder = new StringBuilder(40);
            titleBuilder.Append("Showing info on ");
            switch (View)
            {
                case DisplayView.Spectrum:
                    titleBuilder.Append("spectrum");
                    break;
                case DisplayView.Interferogram:
                    titleBuilder.Append("interferogram");
                    break;
                case DisplayView.OscilloscopeSampling:
                    titleBuilder.Append("oscilloscope sampling");
                    break;
                case DisplayView.RawInterferogram:
                    titleBuilder.Append("raw interferogram");
                    break;
                case DisplayView.RawSpectrum:
                    titleBuilder.Append("raw spectrum");
                    break;
                default:
                    throw new InvalidOperationException("Found an unimplemented View in TraceInfoWindowViewModel.");
            }
            titleBuilder.Append(" trace ");
            // For example, a spectrum view gives "Showing info on spectrum trace " followed by the
            // letter string for this index and view.
            titleBuilder.Append(RalleLin.Data.Trace.GetLetterStringFromIndex(Index, View));
            this.Title = titleBuilder.ToString();
        }

        #endregion
    }
}
