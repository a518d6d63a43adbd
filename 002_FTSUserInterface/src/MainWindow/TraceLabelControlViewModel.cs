/*
 * A view model that backs one numbered trace label. It reads its trace through an ITraceCollection
 * indexed by Number, and it finds connected spectrometers through DeviceManager. The label control
 * calls NeedsUpdate, which compares the live trace with the snapshot taken by
 * ReadPropertiesFromTrace. Commands and public setters change the trace's visibility, axis, active
 * state or update option, then refresh the tooltip or raise OnTraceUpdateOptionChange. Static
 * helpers build WinForms menu items for device and averaging choices. The label text and tooltip
 * are composed from the update option, the connected devices and the spectrum metadata.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FTSUserInterface.Dialogs;
using SelteTia;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.FileIO;
using RalleLin.Settings;
using RalleLin.TraceMath;
using TraceMath = RalleLin.TraceMath;



namespace FTSUserInterface.MainWindow
{
    /// <summary>
    /// Holds no trace data of its own: every property goes back to _traces[Number], so it always
    /// reflects the collection's current state. DeviceManager, FileIOInterface and UserExpLevel are
    /// set after construction and must be assigned before the members that read them are used.
    /// </summary>
    public class TraceLabelControlViewModel : NotifyPropertyChangeBase
    {
        #region Events
        /// <summary>
        /// Raised with this trace's Number after SetToFix or SetToUpdateFromDevice installs a new
        /// update option. It starts with an empty delegate, so invoking it with no subscribers does
        /// not throw.
        /// </summary>
        public event System.EventHandler<RalleLin.TraceChangeEventArgs> OnTraceUpdateOptionChange = delegate { };
        #endregion

        #region Members
        /// <summary>
        /// Snapshot of the state that was last drawn, written by ReadPropertiesFromTrace and
        /// compared field by field in NeedsUpdateTooltip.
        /// </summary>
        private bool _lastDrawnActive = false;
        private bool _lastDrawnShow = false;
        private Type _lastDrawnType = null;
        private PlotAxis _lastDrawnAxis = PlotAxis.Left;
        private string _lastDrawnOption;
        private Color _lastDrawnColor;
        /// <summary>
        /// Averaged-spectrum count from the last snapshot; AveragedNumberChanged compares
        /// NumberOfSpectraAveragedSoFar against it.
        /// </summary>
        private uint _lastAveragedNumber = 0;
        /// <summary>
        /// The label control this model drives. It is a different thing from the View property,
        /// which holds the DisplayView mode.
        /// </summary>
        private ITraceLabelControl view = null;
        /// <summary>
        /// Backing field for TraceCollection; its setter keeps the visibility-change subscription
        /// in step with the value stored here.
        /// </summary>
        private ITraceCollection _traces = null;
        #endregion

        #region Construction
        /// <summary>
        /// Creates a new Trace Control object that will hold a pointer to a trace.
        /// </summary>
        /// <param name="number">the index of the trace object in the list of traces.</param>
        /// <param name="traces">The list of traces</param>
        public TraceLabelControlViewModel(ITraceLabelControl control, ITraceCollection traces, DisplayView view, uint number)
        {
            // Both arguments are checked because every member dereferences the control or the
            // collection without further null checks.
            if (control == null) throw new ArgumentNullException("control", "Cannot control a null Trace label.");
            if (traces == null) throw new ArgumentNullException("traces", "Cannot setup a Trace label if the traces are null.");

            // The control goes into the lowercase field, and the DisplayView argument goes into
            // the View property of the same name.
            this.view = control;
            // Assigns through the property rather than the field, so the OnTraceVisibilityChanged
            // handler gets attached.
            this.TraceCollection = traces;
            this.View = view;
            this.Number = number;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Must be set before EnableInterferogramAverage, TraceLabelText or the device-listing
        /// methods are used, because they dereference it directly.
        /// </summary>
        public IDeviceManager DeviceManager { get; set; }

        /// <summary>
        /// Target of the load and save commands; LoadFromFile and the SaveTo methods call it
        /// without a null check.
        /// </summary>
        public ITraceFileIOInterface FileIOInterface { get; set; }

        /// <summary>
        /// This retrieves the number of this trace
        /// </summary>
        public uint Number { get; private set; }
        /// <summary>
        /// Determines which letter the trace is referred to as.
        /// </summary>
        public string Letter { get { return RalleLin.Data.Trace.GetLetterStringFromIndex(Number, View); } }

        /// <summary>
        /// This is a pointer to the trace collection and thus all the traces. 
        /// </summary>
        public ITraceCollection TraceCollection
        {
            get { return _traces; }
            set
            {
                // Assigning the same instance again returns early, so the handler is never
                // subscribed twice to one collection.
                if (_traces == value) return;
                if (_traces != null)
                {
                    // Detaches from the old collection first, so it no longer triggers redraws on
                    // a label that has moved to another collection.
                    _traces.OnTraceVisibilityChanged -= OnTraceDisplayPropertiesChanged;
                }
                _traces = value;
                if (_traces != null)
                {
                    _traces.OnTraceVisibilityChanged += OnTraceDisplayPropertiesChanged;
                }
            }
        }

        /// <summary>
        /// Grabs the specified trace from the <see cref="ITraceCollection"/> to which we point
        /// </summary>
        public RalleLin.Data.Trace Trace { get { return _traces[Number] as RalleLin.Data.Trace; } }

        /// <summary>
        /// Selects the kind of data the label works in; it is used for the letter, the averaging
        /// flags and the inputs of binary operations.
        /// </summary>
        public DisplayView View {get; private set; }
        /// <summary>
        /// Averaging is offered for both spectrum views, and for the interferogram view only when
        /// EnableInterferogramAverage holds.
        /// </summary>
        public bool EnableAverage { get { return View == DisplayView.Spectrum || View == DisplayView.RawSpectrum || EnableInterferogramAverage; } }
        /// <summary>
        /// True only in the interferogram view with an active IRawInterferogramAcquiringDevice;
        /// DeviceManager must be non-null here.
        /// </summary>
        public bool EnableInterferogramAverage { get { return View == DisplayView.Interferogram && DeviceManager.GetActive<IRawInterferogramAcquiringDevice>() != null; } }
        public bool EnvelopeEnabled { get { return View == DisplayView.Interferogram || View == DisplayView.RawInterferogram; } }

        #endregion

        #region Commands

        /// <summary>
        /// Command loads data from a file into this trace.
        /// </summary>
        public ICommand LoadDataFromFile { get { return new RelayCommand(LoadFromFile); } }

        /// <summary>
        /// Command saves the data of this trace to a file.
        /// </summary>
        public ICommand SaveDataToFile { get { return new RelayCommand(SaveToFile, ThisTraceContainsData); } }

        /// <summary>
        /// Command saves the data of all traces to a file.
        /// </summary>
        public ICommand SaveAllDataToFile { get { return new RelayCommand(SaveAllToFile); } }

        /// <summary>
        /// Command saves the data of all visible traces to a file.
        /// </summary>
        public ICommand SaveAllVisibleDataToFile { get { return new RelayCommand(SaveAllVisibleToFile); } }

        /// <summary>
        /// Command shows and hides this trace.
        /// </summary>
        public ICommand ToggleDisplay_Show { get { return new RelayCommand(ToggleShow); } }

        /// <summary>
        /// Command toggles the trace between axis.
        /// </summary>
        public ICommand ToggleDisplay_Axis { get { return new RelayCommand(ToggleAxis); } }


        /// <summary>
        /// Command makes this trace the active trace.
        /// </summary>
        public ICommand SetOption_ActiveTrace { get { return new RelayCommand(SetToActive, CanSetToActive); } }
        /// <summary>
        /// Each command getter builds a new RelayCommand on every access; none of them caches an
        /// instance.
        /// </summary>
        public ICommand SetUpdateOptionFix { get { return new RelayCommand(SetToFix); } }

        public ICommand SetUpdateOptionEnvelope { get { return new RelayCommand(SetToEnvelope); } }

        public ICommand SetUpdateOptionMinHold { get { return new RelayCommand(SetToMin); } }
        /// <summary>
        /// Min and max hold both go through SetToUpdateFromDevice, so they clear the trace before
        /// the new option starts.
        /// </summary>
        public ICommand SetUpdateOptionMaxHold { get { return new RelayCommand(SetToMax); } }

        #endregion


        #region Methods

        /// <summary>
        /// Handler for the collection's visibility event. It redraws for any trace's change, not
        /// only for this one.
        /// </summary>
        private void OnTraceDisplayPropertiesChanged(object sender, TraceUpdateEventArgs e)
        {
            view.UpdateDisplay();
        }

        /// <summary>
        /// Determines if the view needs updating or if there were no changes since last time.
        /// </summary>
        /// <returns>True if it must be updated false if there was no change and no update necessary.</returns>
        public bool NeedsUpdate()
        {

            //if we are a trace inside this allocation
            if (Number >= _traces.Number) return false;
            // Past the range guard, a redraw is needed when any drawn property or the tooltip
            // differs, or when the averaged count has moved since the last snapshot.
            return (NeedsUpdateTooltip() || AveragedNumberChanged());
        }

        /// <summary>
        /// Reads all the properties from the trace so that they
        /// can later be compared in NeedsUpdate to determine
        /// if new values exist and this object needs an update.
        /// </summary>
        public void ReadPropertiesFromTrace()
        {
            // Takes the snapshot that NeedsUpdate compares against. It should run after a redraw
            // so that later comparisons show only new changes.
            try
            {
                // Casting with 'as' gives null for an ITrace that is not a Trace.
                // GetUpdateOptionString then throws NullReferenceException, which the catch logs
                // instead of rethrowing.
                Trace trace = _traces[Number] as Trace;
                _lastDrawnActive = (_traces.ActiveTraceIdx == Number);
                _lastDrawnShow = _traces[Number].Show;
                _lastDrawnType = _traces[Number].data.GetType();
                _lastDrawnAxis = _traces[Number].Axis;
                _lastDrawnColor = _traces[Number].Color;
                _lastDrawnOption  = trace.GetUpdateOptionString();
                // Reading this property goes through the trace's data type, so the snapshot
                // records the same count the label text displays.
                _lastAveragedNumber = NumberOfSpectraAveragedSoFar;
            }
            catch (NullReferenceException e)
            {
                // When the catch runs, fields assigned before the failure keep their new values
                // and the rest keep their old ones.
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Error in trace label logic, the trace was null." + e.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to determine how trace labels with function caption should display the number of spectra averaged. It is called after the last transformation has happened, so if an averaging
        /// operation was perfomed, the trace has the number of scans indicated in the trace. Otherwise, if the active device is averaging, those spectra may be included.
        /// </summary>
        public uint NumberOfSpectraAveragedSoFar
        {
            // Chooses the count by data type. Spectra use AverageNum, interferograms use
            // InterferogramAverageNum, and any other data is tried as a raw spectrum. An empty
            // trace, or data that is none of the three, gives 0.
            get
            {

                if (_traces.GetTrace(this.Number).data is TraceData_Spectrum)
                {
                    TraceData_Spectrum trace = (_traces.GetTrace(this.Number).data as TraceData_Spectrum);
                    if ((trace == null) || (trace.IsEmpty()))
                        return 0;
                    else
                        return trace.GetDisplayedSpectrum().AverageNum;

                }
                else if (_traces.GetTrace(this.Number).data is TraceData_Interferogram)
                {
                    TraceData_Interferogram trace = (_traces.GetTrace(this.Number).data as TraceData_Interferogram);
                    if ((trace == null) || (trace.IsEmpty()))
                        return 0;
                    else
                        return trace.GetDisplayedSpectrum().InterferogramAverageNum;

                }
                else
                {
                    // Any data type other than the two above falls through to this branch; for a
                    // type that is not a raw spectrum the cast gives null and the result is 0.
                    TraceData_RawSpectrum trace = (_traces.GetTrace(this.Number).data as TraceData_RawSpectrum);
                    if ((trace == null) || (trace.IsEmpty()))
                        return 0;
                    else
                        return trace.GetDisplayedSpectrum().AverageNum;
                }
            }
        }

        /// <summary>
        /// Flips visibility, then refreshes the tooltip. UpdateTooltip only rewrites it if a drawn
        /// property or the tooltip text differs from the snapshot.
        /// </summary>
        private void ToggleShow()
        {
            _traces[Number].Show = !_traces[Number].Show;
            UpdateTooltip();
        }

        /// <summary>
        /// Any axis other than Left becomes Left; Left becomes Right.
        /// </summary>
        private void ToggleAxis()
        {
            if (_traces[Number].Axis == PlotAxis.Left) _traces[Number].Axis = PlotAxis.Right;
            else _traces[Number].Axis = PlotAxis.Left;
            UpdateTooltip();
        }

        /// <summary>
        /// Retrieve all devices that can supply interferograms
        /// </summary>
        /// <returns>A list of these devices</returns>
        public ISpectrumDevice[] ListAllInterferogramDevices()
        {
            // Filters the full spectrum-device list down to those that also implement
            // IInterferogramAcquisitionDevice. Order follows DeviceManager.ListAll.
            ISpectrumDevice[] devices;
            devices = null;
            devices = ListAllSpectrumDevices();
            List<ISpectrumDevice> devicesList = new List<ISpectrumDevice>();
            foreach (ISpectrumDevice anISpectrumDevice in devices)
            {
                if (anISpectrumDevice is IInterferogramAcquisitionDevice)
                {
                    devicesList.Add(anISpectrumDevice);
                }
            }
            return devicesList.ToArray();
        }

        /// <summary>
        /// Retrieve all devices that can supply raw spectra
        /// </summary>
        /// <returns>A list of these devices</returns>
        public ISpectrumDevice[] ListAllRawSpectrumDevices()
        {
            // Keeps devices that implement IMultipleChannelResamplingAcquisitionDevice. The raw
            // interferogram and oscilloscope lists below apply the same filter.
            ISpectrumDevice[] devices;
            devices = null;
            devices = ListAllSpectrumDevices();
            List<ISpectrumDevice> devicesList = new List<ISpectrumDevice>();
            foreach (ISpectrumDevice anISpectrumDevice in devices)
            {
                if (anISpectrumDevice is IMultipleChannelResamplingAcquisitionDevice)
                {
                    devicesList.Add(anISpectrumDevice);
                }
            }
            return devicesList.ToArray();
        }
        /// <summary>
        /// Retrieve all devices that can supply raw interferograms
        /// </summary>
        /// <returns>A list of these devices</returns>
        public ISpectrumDevice[] ListAllRawInterferogramDevices()
        {
            // Uses the same IMultipleChannelResamplingAcquisitionDevice test as
            // ListAllRawSpectrumDevices, so both return the same devices.
            ISpectrumDevice[] devices;
            devices = null;
            devices = ListAllSpectrumDevices();
            List<ISpectrumDevice> devicesList = new List<ISpectrumDevice>();
            foreach (ISpectrumDevice anISpectrumDevice in devices)
            {
                if (anISpectrumDevice is IMultipleChannelResamplingAcquisitionDevice)
                {
                    devicesList.Add(anISpectrumDevice);
                }
            }
            return devicesList.ToArray();
        }
        /// <summary>
        /// Retrieve all devices that can supply oscilloscope sampling data
        /// </summary>
        /// <returns>A list of these devices</returns>
        public ISpectrumDevice[] ListAllOscilloscopeSamplingDevices()
        {
            // Uses the same type test as the two raw-data lists above.
            ISpectrumDevice[] devices;
            devices = null;
            devices = ListAllSpectrumDevices();
            List<ISpectrumDevice> devicesList = new List<ISpectrumDevice>();
            foreach (ISpectrumDevice anISpectrumDevice in devices)
            {
                if (anISpectrumDevice is IMultipleChannelResamplingAcquisitionDevice)
                {
                    devicesList.Add(anISpectrumDevice);
                }
            }
            return devicesList.ToArray();
        }

        /// <summary>
        /// Retrieve all devices that can supply non-raw spectra
        /// </summary>
        /// <returns>A list of these devices</returns>
        public ISpectrumDevice[] ListAllSpectrumDevices()
        {
            // The list every device filter in this class starts from; it requires DeviceManager to
            // be set.
            return DeviceManager.ListAll<ISpectrumDevice>();
        }

        /// <summary>
        /// Builds one item per channel of each device, plus a combined item for each multi-channel
        /// device. Each item's Tag is "serial channel", which the callback can split apart.
        /// </summary>
        public static ToolStripMenuItem[] BuildDeviceMenuSpectrum(IEnumerable<ISpectrumDevice> deviceList, EventHandler callback)
        {
            // Sizes the array exactly. For a 1-channel device and a 3-channel device: 1 + (3 + 1)
            // = 5 items. The ushort counter wraps if the total passes 65535.
            ushort menuSize = 0;
            foreach (ISpectrumDevice anInstrument in deviceList)
            {
                menuSize += anInstrument.NumberOfChannels;
                if (anInstrument.NumberOfChannels > 1)
                    menuSize++;//for the "stitched" view of all channels.
            }

            // The second loop fills this array in the same device order as the first loop counted
            // it, so index i ends exactly at menuSize.
            ToolStripMenuItem[] itemList = new ToolStripMenuItem[menuSize];

            int i = 0;
            foreach (ISpectrumDevice anInstrument in deviceList)
            {
                ushort numChannels = anInstrument.NumberOfChannels;
                for (ushort channel = 0; channel < numChannels; channel++)
                {
                    // Channel indexes run from 0 up to NumberOfChannels - 1, and each one is used
                    // both for the display name and in the Tag.
                    ToolStripMenuItem item = new ToolStripMenuItem(StandardFormat.DeviceName(anInstrument, channel), null, callback);
                    // Tag format "serial channelIndex"; a device with serial S gets tags "S 0", "S
                    // 1" and so on.
                    item.Tag = anInstrument.GetSerial() + " " + channel;
                    itemList[i++] = item;
                }
                if (numChannels > 1)
                {
                    var settings = new LibSettings();
                    // The combined item uses LibSettings.MaxNumberOfChannels() as its channel
                    // index, both in the name and in the Tag, which sets it apart from the real
                    // channel items.
                    ToolStripMenuItem itemAll = new ToolStripMenuItem(StandardFormat.DeviceName(anInstrument, (ushort)settings.MaxNumberOfChannels()), null, callback);
                    itemAll.Tag = anInstrument.GetSerial() + " " + settings.MaxNumberOfChannels();
                    itemList[i++] = itemAll;
                }

            }
            return itemList;
        }

        /// <summary>
        /// Same layout and tags as BuildDeviceMenuSpectrum. The difference is that the combined
        /// item for a multi-channel device is created but hidden.
        /// </summary>
        public static ToolStripMenuItem[] BuildDeviceMenuInterferogram(IEnumerable<ISpectrumDevice> deviceList, EventHandler callback)
        {
            ushort menuSize = 0;
            foreach (ISpectrumDevice anInstrument in deviceList)
            {
                menuSize += anInstrument.NumberOfChannels;
                if (anInstrument.NumberOfChannels > 1)
                    menuSize++;//for the "stitched" view of all channels.
            }

            ToolStripMenuItem[] itemList = new ToolStripMenuItem[menuSize];

            int i = 0;
            foreach (ISpectrumDevice anInstrument in deviceList)
            {
                ushort numChannels = anInstrument.NumberOfChannels;
                for (ushort channel = 0; channel < numChannels; channel++)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(StandardFormat.DeviceName(anInstrument, channel), null, callback);
                    item.Tag = anInstrument.GetSerial() + " " + channel;
                    itemList[i++] = item;
                }
                if (numChannels > 1)
                {
                    var settings = new LibSettings();
                    ToolStripMenuItem itemAll = new ToolStripMenuItem(StandardFormat.DeviceName(anInstrument, (ushort)settings.MaxNumberOfChannels()), null, callback);
                    itemAll.Tag = anInstrument.GetSerial() + " " + settings.MaxNumberOfChannels();
                    // Hidden items still take their slot in the array, so the array length and
                    // item order match the spectrum menu.
                    itemAll.Visible = false;
                    itemList[i++] = itemAll;
                }

            }
            return itemList;
        }

        /// <summary>
        /// Returns eight items: None first, then the six fixed counts, then Custom. The device list
        /// does not affect the items, and callbacks needs at least three entries.
        /// </summary>
        public static ToolStripMenuItem[] BuildDeviceMenuWithAverages(IEnumerable<ISpectrumDevice> deviceList, EventHandler[] callbacks)
        {
            ushort menuSize = 0;

            // The fixed averaging choices. The array holds numbers.Length + 2 items to leave room
            // for the None and Custom entries.
            int[] numbers = new int[] { 5, 10, 50, 100, 1000, 10000 };
            ToolStripMenuItem[] itemList = new ToolStripMenuItem[numbers.Length + 2];

            // add a none
            var noneItem = new ToolStripMenuItem(string.Format("Average : {0}", "None"), null, callbacks[1])
                               {
                                   Name = "menu_AverageNone",
                                   Size = new System.Drawing.Size(152, 22),
                                   Text = "None",
                                   ToolTipText = "Sets this trace to be calculated as non-averaging trace",
                                   Tag = 1U
                               };
            // None uses callbacks[1] and carries a boxed uint 1. The fixed counts below carry a
            // boxed int, so a handler reading Tag must allow for both types.
            itemList[menuSize++] = noneItem;

            // Each fixed count is wired to callbacks[0], and its own number is stored in the Tag,
            // e.g. Tag 50 for the "50" entry.
            foreach (var number in numbers)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(string.Format("Average : {0}", number), null, callbacks[0]);
                item.Name = "menu_Average" + number;
                item.Size = new System.Drawing.Size(152, 22);
                item.Text = number.ToString();
                item.ToolTipText = string.Format("Sets this trace to be calculated as a running average of the last {0:D} acquisitions", number);
                item.Tag = number;
                itemList[menuSize++] = item;
            }

            // Custom uses callbacks[2] and also carries 1U, so it can only be told apart from None
            // by its callback or its Name.
            var customAvgItem = new ToolStripMenuItem(string.Format("Average : {0}", "None"), null, callbacks[2])
                                    {
                                        Name = "menu_AverageCustom",
                                        Size = new System.Drawing.Size(152, 22),
                                        Text = "Custom",
                                        ToolTipText = "Sets this trace to be calculated as a running average of the last custom number of acquisitions",
                                        Tag = 1U
                                    };
            itemList[menuSize++] = customAvgItem;

            return itemList;
        }


        /// <summary>
        /// Simplified device menu: one item per device, named without a channel. The first loop
        /// only counts the devices.
        /// </summary>
        public static ToolStripMenuItem[] BuildDeviceMenuSpectrumBasic(IEnumerable<ISpectrumDevice> deviceList, EventHandler callback)
        {
            ushort menuSize = 0;
            foreach (ISpectrumDevice anInstrument in deviceList)
            {
                menuSize += 1;
            }

            ToolStripMenuItem[] itemList = new ToolStripMenuItem[menuSize];

            int i = 0;
            foreach (ISpectrumDevice anInstrument in deviceList)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(StandardFormat.DeviceName(anInstrument), null, callback);
                // Multi-channel devices get the fixed channel value 6 in the Tag and
                // single-channel devices get 0, so the Tag is always "serial channel".
                item.Tag = anInstrument.GetSerial() + " " + (anInstrument.NumberOfChannels > 1 ? 6 : 0);
                itemList[i++] = item;

            }
            return itemList;
        }


        /// <summary>
        /// Builds the same eight items as BuildDeviceMenuWithAverages, with the same names, tags
        /// and callback indexes, using property assignments instead of initializers.
        /// </summary>
        public static ToolStripMenuItem[] BuildDeviceMenuWithAveragesBasic(IEnumerable<ISpectrumDevice> deviceList, EventHandler[] callbacks)
        {
            ushort menuSize = 0;

            int[] numbers = new int[] { 5, 10, 50, 100, 1000, 10000 };
            ToolStripMenuItem[] itemList = new ToolStripMenuItem[numbers.Length + 2];
            // add a none
            ToolStripMenuItem noneItem = new ToolStripMenuItem(string.Format("Average : {0}", "None"), null, callbacks[1]);
            noneItem.Name = "menu_AverageNone";
            noneItem.Size = new System.Drawing.Size(152, 22);
            noneItem.Text = "None";
            noneItem.ToolTipText = "Sets this trace to be calculated as non-averaging trace";
            noneItem.Tag = (System.UInt32)1;
            itemList[menuSize++] = noneItem;

            foreach (var number in numbers)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(string.Format("Average : {0}", number), null, callbacks[0]);
                item.Name = "menu_Average" + number;
                item.Size = new System.Drawing.Size(152, 22);
                item.Text = number.ToString();
                item.ToolTipText = string.Format("Sets this trace to be calculated as a running average of the last {0:D} acquisitions", number); ;
                item.Tag = number;
                itemList[menuSize++] = item;
            }

            ToolStripMenuItem customAvgItem = new ToolStripMenuItem(string.Format("Average : {0}", "None"), null, callbacks[2]);
            customAvgItem.Name = "menu_AverageCustom";
            customAvgItem.Size = new System.Drawing.Size(152, 22);
            customAvgItem.Text = "Custom";
            customAvgItem.ToolTipText = "Sets this trace to be calculated as a running average of the last custom number of acquisitions";
            customAvgItem.Tag = (System.UInt32)1;
            itemList[menuSize++] = customAvgItem;

            return itemList;
        }


        /// <summary>
        /// Keeps the command disabled while this trace is already the active one.
        /// </summary>
        private bool CanSetToActive()
        {
            return (_traces.ActiveTraceIdx != Number);
        }

        /// <summary>
        /// Making a trace active also makes it visible, so the analysis trace is never hidden.
        /// </summary>
        private void SetToActive()
        {
            _traces.ActiveTraceIdx = Number;
            _traces[Number].Show = true;
            UpdateTooltip();
        }

        /// <summary>
        /// Builds the min-hold operation from the trace's current source, so the hold keeps reading
        /// the same serial, channel and wavelength range.
        /// </summary>
        public void SetToMin()
        {
            var operation = new MinimumFromDevice(_traces[Number].UpdateSource.Serial, _traces[Number].UpdateSource.ChannelIndex, _traces[Number].UpdateSource.ChannelIdentifier, _traces[Number].UpdateSource.WavelengthRange);
            SetToUpdateFromDevice(operation);
        }

        public void SetToMax()
        {
            var operation = new MaximumFromDevice(_traces[Number].UpdateSource.Serial, _traces[Number].UpdateSource.ChannelIndex, _traces[Number].UpdateSource.ChannelIdentifier, _traces[Number].UpdateSource.WavelengthRange);
            SetToUpdateFromDevice(operation);
        }

        /// <summary>
        /// Unlike the device-driven options, fixing does not clear the data; it keeps what is shown
        /// and only stops further updates, then notifies listeners.
        /// </summary>
        private void SetToFix()
        {
            _traces[Number].SetToFix();
            OnTraceUpdateOptionChange(this, new RalleLin.TraceChangeEventArgs(Number));
        }


        /// <summary>
        /// Passes the wavelength range before the channel identifier, which is a different argument
        /// order from the min and max operations.
        /// </summary>
        public void SetToEnvelope()
        {
            var operation = new EnvelopeFromDevice(_traces[Number].UpdateSource.Serial, _traces[Number].UpdateSource.ChannelIndex, _traces[Number].UpdateSource.WavelengthRange, _traces[Number].UpdateSource.ChannelIdentifier);
            SetToUpdateFromDevice(operation);
        }

        /// <summary>
        /// Clears the trace's data before installing the new operation, so min, max or envelope
        /// results start fresh rather than from the previous curve. The trace is then shown and
        /// listeners are told.
        /// </summary>
        private void SetToUpdateFromDevice(IOperationWithDataFromDevice newOperation)
        {

            _traces.Clear(Number);
            Trace trace = (_traces[Number] as Trace);
            trace.SetToUpdateFromDevice(newOperation);
            trace.Show = true;
            OnTraceUpdateOptionChange(this, new RalleLin.TraceChangeEventArgs(Number));
        }


        /// <summary>
        /// Both operand indexes are bound in the current View before the operator is installed on
        /// this trace. No change event is raised here.
        /// </summary>
        public void SetToBinaryUpdateOption(BinaryOperator operation, uint firstArgument, uint secondArgument)
        {
            operation.SetInput(firstArgument, this.View);
            operation.SetSecondInput(secondArgument, this.View);

            _traces.GetTrace(Number).SetNewUpdateOption(operation);
        }

        /// <summary>
        /// Returns the update option text before its first "(", e.g. "Average(…)" gives "Average".
        /// Text without "(" makes IndexOf return -1, and Substring then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetCurrentUpdateOption()
        {
            string trace = _traces.GetTrace(Number).GetUpdateOptionString();
            return trace.Substring(0, trace.IndexOf("("));
        }

        /// <summary>
        /// Returns null instead of throwing when no DeviceManager has been assigned.
        /// </summary>
        private ISpectrumDevice CurrentSpectrometer { get { return (DeviceManager == null) ? null : DeviceManager.GetActive<ISpectrumDevice>(); } }

        /// <summary>
        /// Gives 0 when DeviceManager is unset; otherwise it reads the channel from this trace's
        /// update source.
        /// </summary>
        private ushort CurrentChannelIndex
        {
            get
            {
                return (DeviceManager == null) ? (ushort)0 : this.GetCurrentSource().ChannelIndex;
            }
        }


        /// <summary>
        /// Resets the trace to plain write on its current source first, then installs averaging
        /// with the same source values, so averaging begins from a clean write state.
        /// </summary>
        public void SetToAverage(uint averageNum, bool autoFix)
        {
            var src = _traces[Number].UpdateSource;
            SetToWrite(src.Serial, src.ChannelIndex, src.ChannelIdentifier, src.WavelengthRange);
            _traces[Number].SetToAverage(averageNum, autoFix, src.Serial, src.ChannelIndex, src.ChannelIdentifier, src.WavelengthRange);
            _traces[Number].Show = true;

        }

        /// <summary>
        /// True for any axis other than Left; TraceLabelText then adds the arrow.
        /// </summary>
        private bool NeedAxisArrow()
        {
            return _traces[Number].Axis != PlotAxis.Left;
        }

        /// <summary>
        /// Retrieve axis arrow (<- or ->)
        /// </summary>
        internal string AxisArrow
        {
            get
            {
                // Left gives "(←)" and any other axis gives "(→)".
                return (_traces[Number].Axis == PlotAxis.Left) ? "(←)" : "(→)";
            }
        }

        #region Type Checking

        /// <summary>
        /// Tests against the TraceMath.Average type; IsAutoFix and NumberOfSpectraToAverage test
        /// the narrower AverageFromDevice.
        /// </summary>
        public bool IsAveragedTrace()
        {
            TraceMath.Average avg = (_traces[Number] as Trace).GetUpdateOption() as TraceMath.Average;
            return avg != null;
        }
        /// <summary>
        /// Assumes _traces[Number] is a Trace; any other ITrace makes the cast null and the call
        /// throws.
        /// </summary>
        public bool IsWriteTrace()
        {
            TraceMath.WriteFromDevice write = (_traces[Number] as Trace).GetUpdateOption() as TraceMath.WriteFromDevice;
            return write != null;
        }

        /// <summary>
        /// True for either a minimum or a maximum hold; envelope operations do not count.
        /// </summary>
        public bool IsHoldTrace()
        {
            Trace trace = (_traces[Number] as Trace);
            TraceMath.MinimumFromDevice min = trace.GetUpdateOption() as TraceMath.MinimumFromDevice;
            TraceMath.MaximumFromDevice Max = trace.GetUpdateOption() as TraceMath.MaximumFromDevice;
            return ((min != null) || (Max != null));
        }

        /// <summary>
        /// False for anything that is not an AverageFromDevice, otherwise that operation's AutoFix
        /// flag.
        /// </summary>
        public bool IsAutoFix()
        {
            TraceMath.AverageFromDevice avg = (_traces.GetTrace(Number) as Trace).GetUpdateOption() as TraceMath.AverageFromDevice;

            return (avg == null) ? false : avg.AutoFix;
        }

        /// <summary>
        /// Configures a menu item to trigger a averaging event.
        /// </summary>
        /// <param name="item">the item that will be configured to average</param>
        /// <param name="averageNumber">the number of scans to be averaged per new data point.</param>
        public static void SetupAverageMenuItem(ToolStripItem item, uint averageNumber)
        {
            // Tag is stored as a boxed uint here, whereas the fixed-count items built above store
            // an int.
            item.Name = "menu_Average" + averageNumber.ToString();
            item.Size = new System.Drawing.Size(152, 22);
            item.Text = averageNumber.ToString();
            item.ToolTipText = string.Format("Sets this trace to be calculated as a running average of the last {0:D} acquisitions", averageNumber); ;
            item.Tag = averageNumber;
        }
        /// <summary>
        /// Same layout as SetupAverageMenuItem, with its own Name prefix and a tooltip for a
        /// one-off average rather than a running one.
        /// </summary>
        public static void SetupAverageAndFixMenuItem(ToolStripItem item, uint averageNumber)
        {
            item.Name = "menu_AverageAndFix" + averageNumber.ToString();
            item.Size = new System.Drawing.Size(152, 22);
            item.Text = averageNumber.ToString();
            item.ToolTipText = string.Format("Sets this trace to be calculated as an average of {0:D} acquisitions", averageNumber);
            item.Tag = averageNumber;
        }


        #endregion

        /// <summary>
        /// Determines if the number of averaged spectra has changed
        /// </summary>
        /// <returns>true if the averaged number has changed (has it been averaged?), false if it was not averaged or if the number is the same</returns>
        public bool AveragedNumberChanged()
        {
            // The type checks mean only data that is none of spectrum, interferogram or raw
            // spectrum returns false early. In the first two branches 'as' follows a successful
            // 'is', so the null checks there never fire.
            if ((_traces.GetTrace(this.Number).data  is TraceData_Spectrum))
            {
                TraceData_Spectrum trace = (_traces.GetTrace(Number).data as TraceData_Spectrum);
                if (trace == null) return false;
            }
            else if (_traces.GetTrace(this.Number).data is TraceData_Interferogram)
            {
                TraceData_Interferogram trace = (_traces.GetTrace(Number).data as TraceData_Interferogram);
                if (trace == null) return false;
            }
            else
            {
                TraceData_RawSpectrum trace = (_traces.GetTrace(Number).data as TraceData_RawSpectrum);
                if (trace == null) return false;
            }
            // Compares against the count stored by the last ReadPropertiesFromTrace; before any
            // snapshot that stored count is 0.
            return !(NumberOfSpectraAveragedSoFar == _lastAveragedNumber);  
        }


        /// <summary>
        /// Determines if the averaging option has been taken away after the last trace read. This happens 
        /// because the trace option EVENTUALLY was set to Fix if and autofix was requested.
        /// </summary>
        public bool WasAveragedNowFixedTrace()
        {
            // True only when the trace is now fixed and its displayed data reports more than one
            // averaged spectrum. A single spectrum, or data of another type, counts as not
            // averaged.
            bool IsFixed = this._traces[Number].IsFix();

            bool traceAveraged;
            if (_traces.GetTrace(this.Number).data is TraceData_Spectrum)
            {
                TraceData_Spectrum trace = (_traces.GetTrace(this.Number).data as TraceData_Spectrum);
                if (trace == null) return false;
            }
            else if (_traces.GetTrace(this.Number).data is TraceData_Interferogram)
            {
                TraceData_Interferogram trace = (_traces.GetTrace(this.Number).data as TraceData_Interferogram);
                if (trace == null) return false;
            }
            else
            {
                TraceData_RawSpectrum trace = (_traces.GetTrace(this.Number).data as TraceData_RawSpectrum);
                if (trace == null) return false;
            }
            // Uses > 1 because a count of 1 is a single spectrum, not an average.
            traceAveraged = NumberOfSpectraAveragedSoFar > 1;
            return IsFixed && traceAveraged;
        }



        /// <summary>
        /// Retrieve number of spectra to be averaged if averaging is set
        /// </summary>
        public uint NumberOfSpectraToAverage
        {
            // Reports the configured target, e.g. 100 for a running average of 100; 0 when the
            // option is not an AverageFromDevice.
            get
            {
                TraceMath.AverageFromDevice avg = (_traces.GetTrace(Number) as Trace).GetUpdateOption() as TraceMath.AverageFromDevice;
                return (avg == null) ? 0 : avg.NumberOfAverages;
            }
        }

        #region ToolTip

        /// <summary>
        /// Checks first so the control's tooltip is only reassigned when something shown has
        /// changed.
        /// </summary>
        public virtual void UpdateTooltip()
        {
            if (NeedsUpdateTooltip())
                view.ToolTipForControl = ToolTipString;
        }

        /// <summary>
        /// Builds the tooltip in order: error, active notice, then an empty-trace, captured,
        /// function or calculated description, then name and comment, then a right-axis note.
        /// </summary>
        public string ToolTipString
        {
            get
            {
                if (_traces == null) return string.Empty;

                // An error message longer than three characters replaces all other tooltip
                // content.
                if (_traces[Number].LastErrorMessage != null && _traces[Number].LastErrorMessage.Length > 3)
                    return _traces[Number].LastErrorMessage + FileSystem.NewLineWindows;

                StringBuilder tooltip = new StringBuilder();

                // The active notice is added before any early return, so it also appears on an
                // empty trace's tooltip.
                if (_traces.ActiveTraceIdx == Number)
                {
                    tooltip.Append("This is the active trace used for analysis\r\n");
                }
                try
                {
                    var trace = _traces.GetTrace(Number).data;
                    var spectrum = trace.GetDisplayedSpectrum();
                    Trace curTrace = _traces[Number] as Trace;
                    // An empty trace returns early. A fixed trace is simply "empty". Otherwise the
                    // tooltip names the data type it is waiting for and, when a source serial is
                    // set, the instrument and detector.
                    if (trace.IsEmpty())
                    {
                        if (curTrace.IsFix())
                        {
                            tooltip.Append("This trace is empty");
                            return tooltip.ToString();
                        }
                        tooltip.AppendFormat("This trace is empty but will be updated with the next acquired {0:S}", trace.TypeDescription.ToLower());
                        if (curTrace.UpdateSource.Serial != null && !curTrace.UpdateSource.Serial.Trim().Equals(""))
                        {
                            tooltip.AppendFormat("\r\n  from {0:S}instrument with serial number {1:S}", DetectorInfo(curTrace, spectrum as FTSpectrum), curTrace.UpdateSource.Serial.Trim());
                        }
                        return tooltip.ToString();
                    }

                    // The last real-time option decides whether the data came from an instrument.
                    // Any text containing "write", "average" or "hold" in any case counts as
                    // captured.
                    string lastRealTimeUpdateOption = curTrace.data.LastRealTimeUpdateOption;
                    bool spectrometerWasActive = ((lastRealTimeUpdateOption != null) && ((lastRealTimeUpdateOption.ToLower().Contains("write")) || (lastRealTimeUpdateOption.ToLower().Contains("average")) || (lastRealTimeUpdateOption.ToLower().Contains("hold"))));
                    // With no real-time option recorded, a spectrum whose instrument model is
                    // neither blank nor "unknown" is also treated as captured, e.g. data loaded
                    // from a file that names its instrument.
                    bool acquisitionTemplate = ((lastRealTimeUpdateOption == null) && (curTrace.Spectrum != null) && (!curTrace.Spectrum.InstrumentModel.ToLower().Trim().Equals("")) && (!curTrace.Spectrum.InstrumentModel.ToLower().Trim().Equals("unknown")));
                    if (spectrometerWasActive || acquisitionTemplate)
                    {
                        FTSpectrum ftSpec = spectrum as FTSpectrum;
                        CCDSpectrum ccdSpec = spectrum as CCDSpectrum;
                        tooltip.Append("This trace was captured using:");
                        tooltip.AppendFormat("\r\n  {0:S}{1:S} ({2:S})", DetectorInfo(curTrace, ftSpec), spectrum.InstrumentModel, spectrum.InstrumentSerial);
                        if (ftSpec != null)
                        {
                            // Cuts the sensitivity text at its first " and" when one follows the
                            // start, so only the leading part is paired with the resolution mode.
                            // Text without " and" is used whole.
                            string sensitivityString = ftSpec.SensitivityMode.ToString();
                            int lastIndex = sensitivityString.IndexOf(" and");
                            if (lastIndex > 0)
                                sensitivityString = sensitivityString.Substring(0, lastIndex);
                            tooltip.AppendFormat("\r\n  {0:S} and {1:S}", ftSpec.ResolutionMode.ToString(), sensitivityString);
                            if (ftSpec.IsSpectrum())
                            {
                                string apoString = ftSpec.Apodization.ToString();
                                // "None" becomes "No", so the line reads "No apodization".
                                if (apoString.Equals("None")) apoString = "No";

                                string zfString = "";
                                // A zero-fill factor of -1 is shown as "Mixed/Unknown"; any other
                                // value is printed as it is.
                                if (ftSpec.ZeroFillFactor != -1)
                                    zfString = ftSpec.ZeroFillFactor.ToString();
                                else
                                    zfString = "Mixed/Unknown";
                                tooltip.AppendFormat("\r\n  {0:S} apodization, Zero Fill {1:S}", apoString, zfString);
                            }
                        }
                        else if (ccdSpec != null)
                        {
                            // get the integration time
                            string integrationTimeString = (ccdSpec.IntegrationTimeInSeconds * 1000).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
                            // Integration time is stored in seconds and shown in milliseconds with
                            // three decimals in invariant culture, e.g. 0.0125 s gives "12.500
                            // ms".
                            tooltip.AppendFormat("\r\n  Integration time: {0:S} ms", integrationTimeString);
                        }

                    }
                    else if (curTrace.IsFunction)
                    {
                        // Functions with a type description are named after it, with "Polynom"
                        // lowercased to read naturally mid-sentence; without one the tooltip says
                        // only "This trace is a function".
                        if (!trace.TypeDescription.Trim().Equals(""))
                        {
                            tooltip.AppendFormat("This trace is a {0:S}", trace.TypeDescription.Trim().Replace("Polynom", "polynom"));
                            // Adds " curve fit" when the data's name contains "Curve Fitted".
                            if (curTrace.data.Name.Contains("Curve Fitted"))
                            {
                                tooltip.Append(" curve fit");
                            }
                            if (!(trace.TypeDescription.ToString().Trim().Equals("")))
                                tooltip.AppendFormat("\r\n  ({0:S})", trace.ToString().Trim());
                        }
                        else
                        {
                            tooltip.Append("This trace is a function");
                        }
                    }
                    else
                    {

                        // Neither captured nor a function: the recorded real-time option is shown
                        // if there is one, otherwise the data type and the data's own text.
                        if (curTrace.data.LastRealTimeUpdateOption != null)
                        {
                            tooltip.AppendFormat("This trace was calculated as {0:S}", curTrace.data.LastRealTimeUpdateOption);
                        }
                        else
                        {
                            tooltip.Append("This trace holds a ");
                            tooltip.Append(trace.TypeDescription.ToLower() + " ");
                            tooltip.Append(trace.ToString());
                        }
                    }
                    // Name and comment are added only when they are non-blank after trimming.
                    if (!(trace.Name.Trim().Equals("")))
                    {
                        tooltip.AppendFormat("\r\nName: {0:S}", trace.Name);
                    }
                    if (!(trace.Comment.Trim().Equals("")))
                    {
                        tooltip.AppendFormat("\r\nComment: {0:S}", trace.Comment);
                    }
                }
                catch (System.NullReferenceException e)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Null reference exception in trace label: " + e.StackTrace);
                }
                // Runs after the try block, so the right-axis note appears even when building the
                // rest failed and was logged.
                if (_traces[Number].Axis == PlotAxis.Right) tooltip.Append("\r\n  shown on the secondary (right) axis");

                return tooltip.ToString();
            }
        }

        /// <summary>
        /// Builds the detector prefix placed before the instrument name. FT detector types 1 to 4
        /// map straight to fixed prefixes; other cases fall back to the source's channel
        /// identifier.
        /// </summary>
        private string DetectorInfo(Trace curTrace, FTSpectrum ftSpectrum)
        {
            if (ftSpectrum != null)
            {
                // Detector types other than 1 to 4 do not return here and fall through to the
                // channel-identifier logic.
                switch (ftSpectrum.DetectorType)
                {
                    case 1:
                        return "Ref of ";
                    case 2:
                        return "BBRef of ";
                    case 3:
                        return "D1 of ";
                    case 4:
                        return "D2 of ";
                }
            }

            // A missing trace or channel identifier gives no prefix.
            if ((curTrace == null) || (curTrace.UpdateSource.ChannelIdentifier == null))
                return "";

            String ident = curTrace.UpdateSource.ChannelIdentifier.Trim();
            // Identifiers containing "ccs" in any case give no prefix.
            if (ident.ToLower().Contains("ccs")) return "";
            // Strips the wavelength range text from the identifier, e.g. identifier "Ch2 900-1700"
            // with range "900-1700" becomes "Ch2".
            if (!(curTrace.UpdateSource.WavelengthRange.Equals("")))
            {
                ident = ident.Replace(curTrace.UpdateSource.WavelengthRange, "").Trim();
            }
            // A blank or "stitched" remainder gives no prefix; otherwise it returns, e.g., "Ch2 of
            // ".
            return ((!ident.Equals("")) && (!ident.ToLower().Equals("stitched"))) ? ident + " of " : "";
        }
        /// <summary>
        /// Returns true on the first drawn property that differs from the snapshot. The final check
        /// builds the whole tooltip string, so it is the costliest and runs last.
        /// </summary>
        private bool NeedsUpdateTooltip()
        {
            if (_traces == null) return false;

            //if we are a trace inside this allocation
            if (Number >= _traces.Number) return false;

            // The cast assumes a Trace; it is needed here only for GetUpdateOptionString in the
            // type/option check.
            Trace trace = _traces[Number] as Trace;

            //check for any indicator that a redraw and therefore a new radiobutton state and tooltip is needed.
            if (_lastDrawnActive != (_traces.ActiveTraceIdx == Number))
                return true;
            if (_lastDrawnShow != _traces[Number].Show || _lastDrawnColor != _traces[Number].Color)
                return true;
            if (_lastDrawnType != _traces[Number].data.GetType() || _lastDrawnOption != trace.GetUpdateOptionString())
                return true;
            if (_lastDrawnAxis != _traces[Number].Axis)
                return true;

            // Also catches tooltip changes that no snapshot field covers, such as new spectrum
            // metadata, a new error message, or a name or comment edit.
            return !ToolTipString.Equals(view.ToolTipForControl);
        }


        #endregion
        #endregion

        #region Logic

        /// <summary>
        /// Passed straight from the trace; it may be null when there is no error.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _traces[Number].LastErrorMessage;
            }
        }

        /// <summary>
        /// This method defines whether this trace is the active (@see ActiveTrace) trace or not.
        /// </summary>
        public bool IsActiveTrace { get { return (_traces.ActiveTraceIdx == Number); } }

        /// <summary>
        /// These properties read the trace live on each access; Update raises their change
        /// notifications so bindings fetch them again.
        /// </summary>
        public bool IsTraceShown { get { return (_traces[Number].Show); } }

        public Color TraceColor { get { return _traces[Number].Color; } }

        /// <summary>
        /// Method refreshes all Data and updates the "CheckBox"
        /// </summary>
        public void Update()
        {
            // Raises change notifications only; the values themselves are read again when bindings
            // query the properties.
            NotifyPropertyChanged("IsTraceShown");
            NotifyPropertyChanged("IsActiveTrace");
            NotifyPropertyChanged("TraceColor");
            NotifyPropertyChanged("ErrorMessage");

        }
        /// <summary>
        /// Composes the label from the update option's compact description and rewrites it for
        /// averaged, fixed-after-averaging, write and hold traces. It also stores the result in the
        /// trace data's ShownLabel, so reading it has a side effect.
        /// </summary>
        public String TraceLabelText
        {
            get
            {
                string text;
                // The default text; it stays as it is when no rewrite applies, e.g. when no
                // spectrum device is connected.
                text = Trace.GetUpdateOption().CompactDescription();
                // For averaged array data the label shows progress, e.g. "Avg(3 of 10)" with one
                // single-channel device. With several devices and a multi-channel source at a
                // non-Basic level it reads "SERIAL:CHANNEL, Avg(3 of 10)".
                if (this.IsAveragedTrace())
                {
                    UInt32 averageNo = 0;
                    TraceMath.Average avg = Trace.GetUpdateOption() as TraceMath.Average;
                    if (avg != null)
                        averageNo = avg.NumberOfAverages;
                    CompactDescription cd = new CompactDescription(text, Trace.UpdateSource.Serial, Trace.UpdateSource.ChannelIdentifier, Trace.UpdateSource.WavelengthRange, (int)averageNo);
                    // Function data keeps the compact description even when averaged.
                    if (_traces[Number].data is TraceDataWithArray)
                    {
                        // With exactly one device, the channel prefix is dropped if the active
                        // device has one channel or the level is Basic; a TraceFrom value takes
                        // priority over the channel identifier.
                        if (this.IsOneISpectrumDeviceConnected())
                        {
                            if (DoesActiveDeviceHaveOneChannel())
                                text = string.Format("Avg({0} of {1})", NumberOfSpectraAveragedSoFar, cd.AverageNo);
                            else if (cd.TraceFrom != null)
                                text = string.Format("Trace {0}, Avg({1} of {2})", cd.TraceFrom, NumberOfSpectraAveragedSoFar, cd.AverageNo);
                            else if (UserExpLevel == UserExperienceLevel.Basic)
                                text = string.Format("Avg({0} of {1})", NumberOfSpectraAveragedSoFar, cd.AverageNo);
                            else
                                text = string.Format("{0}, Avg({1} of {2})", cd.ChannelIdentifier, NumberOfSpectraAveragedSoFar, cd.AverageNo);
                        }
                        else if (this.AreMultipleISpectrumDevicesConnected())
                        {
                            if (DoesCurrentDeviceHaveOneChannel(cd.Serial))
                                text = string.Format("{0}, Avg({1} of {2})", cd.Serial, NumberOfSpectraAveragedSoFar, cd.AverageNo);
                            else if (UserExpLevel == UserExperienceLevel.Basic)
                                text = string.Format("{0}, Avg({1} of {2})", cd.Serial, NumberOfSpectraAveragedSoFar, cd.AverageNo);
                            else
                                text = string.Format("{0}:{1}, Avg({2} of {3})", cd.Serial, cd.ChannelIdentifier, NumberOfSpectraAveragedSoFar, cd.AverageNo);
                        }
                    }
                }
                // A trace that averaged and was then fixed keeps its text and gains the count that
                // was reached, e.g. "…; Avg(100)", using the interferogram count for interferogram
                // data.
                if (this.WasAveragedNowFixedTrace())
                {
                    TraceDataWithArray trace = _traces[Number].data as TraceDataWithArray;
                    if (trace != null)
                    {
                        if (trace.IsInterferogram())
                            text = string.Format("{0:S}; Avg({1:D})", text, trace.GetSpectrum().InterferogramAverageNum);
                        else
                            text = string.Format("{0:S}; Avg({1:D})", text, trace.GetSpectrum().AverageNum);
                    }
                }
                // Write and hold labels are replaced by the mode from the compact description,
                // with the channel and/or serial added depending on how many devices are
                // connected, their channels and the user level.
                if (this.IsWriteTrace() || this.IsHoldTrace())
                {
                    UInt32 averageNo = 0;
                    TraceMath.Average avg = Trace.GetUpdateOption() as TraceMath.Average;
                    if (avg != null)
                        averageNo = avg.NumberOfAverages;

                    CompactDescription cd = new CompactDescription(text, Trace.UpdateSource.Serial, Trace.UpdateSource.ChannelIdentifier, Trace.UpdateSource.WavelengthRange, (int)averageNo);
                    // With one device the label is the mode alone, or "Mode(channel)" for a
                    // multi-channel active device at a non-Basic level.
                    if (this.IsOneISpectrumDeviceConnected())
                    {
                        if (cd.IsEmpty())
                            text = "Write";
                        if (DoesActiveDeviceHaveOneChannel())
                            text = cd.Mode;
                        else if (UserExpLevel == UserExperienceLevel.Basic)
                            text = string.Format("{0}", cd.Mode);
                        else
                            text = string.Format("{0}({1})", cd.Mode, cd.ChannelIdentifier);
                    }
                    else if (AreMultipleISpectrumDevicesConnected())
                    {
                        // With several devices the serial is shown when known, plus the channel
                        // for a multi-channel device at a non-Basic level; without a serial only
                        // the mode is shown.
                        if (cd.Serial != null)
                        {
                            if (DoesCurrentDeviceHaveOneChannel(cd.Serial))
                                text = string.Format("{0}({1})", cd.Mode, cd.Serial);
                            else if (UserExpLevel == UserExperienceLevel.Basic)
                                text = string.Format("{0}({1})", cd.Mode, cd.Serial);
                            else
                                text = string.Format("{0}({1}:{2})", cd.Mode, cd.Serial, cd.ChannelIdentifier);
                        }
                        else
                        {
                            text = string.Format("{0}", cd.Mode);
                        }
                    }
                }

                // The axis arrow is added last, so it follows whichever text was chosen above.
                if (NeedAxisArrow())
                    text = string.Format("{0:S} {1:S}", text, AxisArrow);
                // The composed text is written back to the trace data, so the shown label stays in
                // step with what the control displays.
                this.Trace.data.ShownLabel = text;
                return text;
            }
        }

        /// <summary>
        /// Exactly one connected ISpectrumDevice; zero devices makes both this and
        /// AreMultipleISpectrumDevicesConnected false.
        /// </summary>
        private bool IsOneISpectrumDeviceConnected()
        {
            return (DeviceManager.ListAll<ISpectrumDevice>().Length == 1);
        }

        private bool DoesActiveDeviceHaveOneChannel()
        {
            return (DeviceManager.GetActive<ISpectrumDevice>().NumberOfChannels == 1);
        }

        /// <summary>
        /// False for a null serial, an unknown serial, or a device with more than one channel.
        /// </summary>
        private bool DoesCurrentDeviceHaveOneChannel(string serial)
        {
            if (serial != null)
            {
                ISpectrumDevice curDevice = DeviceManager.GetDevice<ISpectrumDevice>(serial);
                if (curDevice != null)
                    if (curDevice.NumberOfChannels == 1)
                        return true;
            }
            return false;
        }

        private bool AreMultipleISpectrumDevicesConnected()
        {
            return (DeviceManager.ListAll<ISpectrumDevice>().Length > 1);
        }

        /// <summary>
        /// Only traces with data are made visible; empty traces keep their current visibility.
        /// </summary>
        public void ShowAllTraces()
        {
            var traces = (_traces.NonEmptyTraces());
            foreach (ITrace aTrace in traces)
                aTrace.Show = true;
            UpdateTooltip();
        }

        /// <summary>
        /// Goes through every trace, empty ones included, shows only this one, and makes it the
        /// active trace.
        /// </summary>
        public void ShowOnlyThisTrace()
        {
            foreach (ITrace aTrace in _traces.AllTraces())
                aTrace.Show = (aTrace.Index == Number) ? true : false;

            _traces.ActiveTraceIdx = Number;
            UpdateTooltip();
        }

        /// <summary>
        /// Only non-empty traces are touched: this one is hidden and the others are shown.
        /// </summary>
        public void ShowAllButThisTrace()
        {
            foreach (ITrace aTrace in _traces.NonEmptyTraces())
                aTrace.Show = (aTrace.Index == Number) ? false : true;
            UpdateTooltip();
        }

        /// <summary>
        /// Switches to plain write from the given source and makes the trace visible; no change
        /// event is raised.
        /// </summary>
        public void SetToWrite(string instrumentSerial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
        {
            _traces[Number].SetToWrite(instrumentSerial, channelIndex, channelIdentifier, wavelengthRange);
            _traces[Number].Show = true;
        }

        /// <summary>
        /// Rebuilds write mode from the trace's current source, keeping its serial, channel and
        /// range.
        /// </summary>
        public void SetToWrite()
        {
            var src = _traces[Number].UpdateSource;
            SetToWrite(src.Serial, src.ChannelIndex, src.ChannelIdentifier, src.WavelengthRange);
        }


        /// <summary>
        /// Replaces only the update source; the update option itself is unchanged.
        /// </summary>
        public void SetAsSource(string instrumentSerial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
        {
            _traces[Number].UpdateSource = new Source(instrumentSerial, channelIndex, channelIdentifier, wavelengthRange);
            _traces[Number].Show = true;
        }

        /// <summary>
        /// Stores a new Source built from the argument rather than the argument itself, so later
        /// changes to src are not seen through the trace.
        /// </summary>
        public void SetAsSource(Source src)
        {
            _traces[Number].UpdateSource = new Source(src);
            _traces[Number].Show = true;
        }
        public Source GetCurrentSource()
        {
            return _traces[Number].UpdateSource;
        }

        public UserExperienceLevel UserExpLevel { get; set; }

        #endregion

        #region File IO
        /// <summary>
        /// Enables SaveDataToFile only while this trace has data.
        /// </summary>
        private bool ThisTraceContainsData() { return !(_traces[Number].Empty); }
        private void LoadFromFile()
        {
            // Fixes the trace before loading, so an active device-driven update option no longer
            // writes into the trace that receives the file data.
            _traces[Number].SetToFix();
            FileIOInterface.LoadTraceFromFile(null, (int)Number);
        }

        private void SaveToFile()
        {
            FileIOInterface.SaveTraceToFile(null, ((int)Number));
        }

        /// <summary>
        /// -1 is the index passed for the "save all traces" command; SaveAllVisibleToFile passes -2
        /// for visible traces only.
        /// </summary>
        private void SaveAllToFile()
        {
            FileIOInterface.SaveTraceToFile(null, -1);
        }

        private void SaveAllVisibleToFile()
        {
            FileIOInterface.SaveTraceToFile(null, -2);
        }

        /// <summary>
        /// Uses Windows line breaks whatever the column separator, and replaces the whole clipboard
        /// text.
        /// </summary>
        public void CopyToClipBoard(string columnSeparator)
        {
            System.Windows.Clipboard.SetText(GetTraceDataText(columnSeparator, FileSystem.NewLineWindows));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Array-backed types (spectrum, interferogram, raw interferogram, oscilloscope sampling,
        /// raw spectrum) are written point by point; all other data is sampled as a function.
        /// </summary>
        private string GetTraceDataText(string columnSeparator, string newLineStr)
        {

            var trace = _traces[Number].data;

            if (trace.IsSpectrum() || trace.IsInterferogram() || trace.IsRawInterferogram() || trace.IsOscilloscopeSampling() || trace.IsRawSpectrum())
                return GetTraceDataText((trace as TraceDataWithArray), columnSeparator, newLineStr);
            return GetTraceDataText((trace as TraceDataFunction), columnSeparator, newLineStr);
        }


        /// <summary>
        /// Writes a two-line-per-column table: a header naming the units, then one "x, y" row per
        /// point of the displayed spectrum, in invariant "G" format.
        /// </summary>
        private static string GetTraceDataText(TraceDataWithArray trace, string columnSeparator, string newLineStr)
        {
            StringBuilder dataStr = new StringBuilder(65536);
            SpectrumBase specBase = (trace.GetDisplayedSpectrum() as SpectrumBase);
            dataStr.Append("X [" + specBase.xAxisUnit + "]" + columnSeparator);

            // Absolute power is labelled with the Y unit alone; any other power mode is labelled
            // as a density per X unit, e.g. "Y [mW/nm]".
            if (specBase.yAxisUnit.PowerMode.Equals(AxisPowerMode.AbsolutePower))
                dataStr.Append(string.Format("Y [{0}]{1}", specBase.yAxisUnit, newLineStr));
            else
                dataStr.Append(string.Format("Y [{0}/{1}]{2}", specBase.yAxisUnit, specBase.xAxisUnit, newLineStr));

            IList<float> current = specBase.Value;
            // Row count is the spectrum's Length. X comes from GetXAtIndex and Y from Value at the
            // same index, so the two must have matching lengths.
            for (uint i = 0; i < specBase.Length; i++)
            {

                dataStr.Append(specBase.GetXAtIndex(i).ToString("G", System.Globalization.NumberFormatInfo.InvariantInfo) + columnSeparator);
                dataStr.Append(current[(int)i].ToString("G", System.Globalization.NumberFormatInfo.InvariantInfo) + newLineStr);
            }
            return dataStr.ToString();
        }

        /// <summary>
        /// Samples the function over its X range, since it has no stored points.
        /// </summary>
        private static string GetTraceDataText(TraceDataFunction trace, string columnSeparator, string newLineStr)
        {
            StringBuilder dataStr = new StringBuilder(65536);
            dataStr.Append("X [" + trace.GetXAxisUnit() + "]" + columnSeparator);
            dataStr.Append("Y [" + trace.GetYAxisUnit() + "]" + newLineStr);
            // Divides the range into 65536 steps, e.g. XMin 0 and XMax 65536 give a step of 1.
            float stepSize = ((float)(trace.XMax - trace.XMin) / 65536);
            // The loop stops before XMax, so the upper end is left out. An empty or inverted range
            // gives the header only, and float rounding can make the row count differ slightly
            // from 65536.
            for (float x = (float)trace.XMin; x < trace.XMax; x += stepSize)
            {
                dataStr.Append(x.ToString("G", System.Globalization.NumberFormatInfo.InvariantInfo) + columnSeparator);
                dataStr.Append(trace.GetValueAtX(x).ToString("G", System.Globalization.NumberFormatInfo.InvariantInfo) + newLineStr);
            }
            return dataStr.ToString();
        }
        #endregion
    }


}
