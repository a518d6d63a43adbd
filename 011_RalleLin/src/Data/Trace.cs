using SelteTia;
using RalleLin.FileIO;
using RalleLin.Plugins;
using RalleLin.TraceMath;
using RalleLin.TraceMath.Intermediate;
using System;
using System.Drawing;
using System.Xml.Linq;
using TraceMathParser = RalleLin.TraceMath.Parsing.TraceMathParser;

namespace RalleLin.Data
{
    /// <summary>
    /// Encapsulates an ITraceData instance and adds information on:
    /// <list type="Bullet">
    /// <item>The color of the trace being encapsulated.</item>
    /// <item>Whether the trace is visible or not.</item>
    /// <item>Which display axis the trace should be drawn on (left or right s-axis?).</item>
    /// <item>The type of trace (Spectrum, Interferogram, Waveform etc.)</item>
    /// <item>Information where the data came from.</item>
    /// </list>
    /// </summary>
    /// <remarks>
    /// Eventually this class should "know" what to do with a set of ITraceData. Which means this class will know
    /// how to to export the data to files and such. For now there are tons of places all over the application
    /// that still deal with loosely coupled ITrace elements that all come together in a TraceCollection.
    /// The amount of work required to refactor the entire application to avoid these loose couples and related
    /// interactions is fairly substantial.
    /// </remarks>
    public class Trace : ITrace
    {
        /// <summary>
        /// Created lazily by DataFactory when first needed. Tests or callers may replace it through
        /// the internal setter.
        /// </summary>
        TraceDataFactory _factory;
        /// <summary>
        /// Public handler, invoked when the progress of a write operation to a file of the trace has changed.
        /// </summary>
        public EventHandler<FileIOProgressEventArgs> FileWriteProgress;
        /// <summary>
        /// Public handler, invoked when the progress of a read operation on a file to generate the trace has changed.
        /// </summary>
        public EventHandler<FileIOProgressEventArgs> FileReadProgress;

        private ITraceData _data;
        private string _lastErrorMessage;
        private int _designatedIndex;
        private ITraceCollection _owningTraceCollection;
        private bool _show;
        private Color _color;
        private PlotAxis _axis;
        private IOperation updateOption;
        private Source _source;

        /// <summary>
        /// Initialised with an empty delegate so the event always has a handler. It also fires on
        /// colour and axis changes, not only on Show.
        /// </summary>
        public event EventHandler OnVisibilityChange = delegate { };

        /// <summary>
        /// The XML element name is used both when writing and when reading Configuration, so
        /// changing it breaks existing saved settings.
        /// </summary>
        private const string m_xmlConfElementName = "ShowOptions";

        /// <summary>
        /// Initializes an instance of Trace, creating an empty TraceData_Spectrum buffer.
        /// </summary>
        public Trace()
        {
            // Every constructor goes through SetUpDefault, so _data is never null after
            // construction.
            SetUpDefault(null, new TraceData_Spectrum());
        }
        /// <summary>
        /// Creates a new Trace within the specified trace collection.
        /// </summary>
        /// <param name="owner">The owning collection of the new Trace.</param>
        /// <remarks>
        /// Adding a Trace to a collection should be done through Owner.Add(Trace);
        /// </remarks>
        public Trace(ITraceCollection owner)
        {
            SetUpDefault(owner, new TraceData_Spectrum());
        }
        /// <summary>
        /// Initializes an instance of Trace from existing contents.
        /// </summary>
        /// <param name="contents">Contents of the trace, i.e. the spectrum or interferogram being wrapped in this instance.</param>
        public Trace(ITraceData contents)
        {
            SetUpDefault(null, contents);
        }

        /// <summary>
        /// Assigns defaults on construction-
        /// </summary>
        private void SetUpDefault(ITraceCollection owner, ITraceData data)
        {
            if (null == data)
            {
                // Null data is rejected because many members dereference data without checking.
                throw new ArgumentNullException("data", "Cannot setup a Trace with null data.");
            }
            _owningTraceCollection = owner;
            _data = data;
            _show = false;
            // Runs before _color and the other fields are set. With no owner, Index is -1, so the
            // Fix operation is bound to this trace object instead of an index.
            SetUpdateOption(new Fix());
            _color = Color.Black;
            // -1 means no designated index has been loaded from a configuration.
            _designatedIndex = -1;
            _source = new Source();
        }

        internal TraceDataFactory DataFactory
        {
            get
            {
                if (null == _factory)
                {
                    _factory = new TraceDataFactory();
                }
                return _factory;
            }
            set
            {
                _factory = value;
            }
        }

        /// <summary>
        /// Gets or sets the underlying trace data.
        /// </summary>
        /// <remarks>
        /// This property never returns null and setting it to null is not a valid action.
        /// The underlying trace data might be a new instance of the requested size or
        /// a reused buffer.
        /// </remarks>
        public virtual ITraceData data
        {
            get
            {
                return _data;
            }
            set
            {
                SetData(value);
            }
        }
        /// <summary>
        /// Replaces the data without disposing the previous instance. Only the Spectrum setter
        /// disposes old data.
        /// </summary>
        private void SetData(ITraceData newData)
        {
            if (null == newData)
            {
                throw new ArgumentNullException("newData", "Cannot set the data of a trace to null.");
            }
            _data = newData;
        }
        /// <summary>
        /// Queries the index of this trace instance from its owning collection.
        /// </summary>
        /// <returns>The index of _this_ trace instance or -1 if this object is not owned by a collection.</returns>
        public int Index
        {
            get
            {
                if (null == _owningTraceCollection)
                {
                    return -1;
                }
                // Searches the owner on every call, so the value follows reordering within the
                // collection.
                return _owningTraceCollection.IndexOf(this);
            }
        }
        
        /// <summary>
        /// Queries when this trace object was last updated as a DateTime struct.
        /// Needs to be updated externally via this trace's update option.
        /// </summary>
        public DateTime LastUpdated { get; set; }
        /// <summary>
        /// The message of the last error encountered when recalculating this trace.
        /// </summary>
        public virtual string LastErrorMessage { get { return _lastErrorMessage; } set { _lastErrorMessage = value; } }

        /// <summary>
        /// Required for correct display behavior while loading a project configuration which contains
        /// array traces that got moved to a different index than their standard designation.
        /// </summary>
        public virtual int DesignatedIndex
        {
            get
            {
                return _designatedIndex;
            }
            set { _designatedIndex = value; }
        }

        /// <summary>
        /// Queries the display view the trace will be drawn in.
        /// </summary>
        public DisplayView DisplayedInView
        {
            get
            {
                // The interferogram checks come before the raw spectrum check, and Spectrum is the
                // fallback for any other data.
                if (this._data.IsInterferogram())
                {
                    return DisplayView.Interferogram;
                }
                if (this._data.IsRawInterferogram())
                {
                    return DisplayView.RawInterferogram;
                }
                if (this._data.IsOscilloscopeSampling())
                {
                    return DisplayView.OscilloscopeSampling;
                }
                if (this._data.IsRawSpectrum())
                {
                    return DisplayView.RawSpectrum;
                }
                return DisplayView.Spectrum;
            }
        }

        /// <summary>
        /// Gets or sets the owning ITraceCollection _directly_.
        /// This should _NEVER_ be used for Add/Remove operations as it does not trigger an ITraceCollection.CollectionChanged event.
        /// </summary>
        public virtual ITraceCollection Owner { get { return _owningTraceCollection; } set { _owningTraceCollection = value; } }

        /// <summary>
        /// Gets or sets whether the trace is to be displayed.
        /// </summary>
        public bool Show
        {
            get { return _show; }
            set
            {
                if (value != _show)
                {
                    _show = value;
                    // Raised only on a real change, so setting the same value does not trigger
                    // redraws.
                    OnVisibilityChange?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the trace.
        /// </summary>
        /// <remarks>
        /// This setting is used by the spectrum view to determine the color of this trace.
        /// </remarks>
        public virtual Color Color
        {
            get { return _color; }
            set
            {
                if (value != _color)
                {
                    _color = value;
                    OnVisibilityChange?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets on which display axis the trace is to be displayed.
        /// </summary>
        public virtual PlotAxis Axis
        {
            get { return _axis; }
            set
            {
                if (value != _axis)
                {
                    _axis = value;
                    OnVisibilityChange?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Queries the name of the underlying data.
        /// </summary>
        public virtual string Name
        {
            get
            {
                // Name and Comment live on the data, so replacing the data replaces them too.
                // Clear saves and restores them around data.Clear().
                return data.Name;
            }
            set
            {
                data.Name = value;
            }
        }
        /// <summary>
        /// Optional comment for the user to document the source of this trace.
        /// Might be appended to file comments upon export of this trace's data
        /// to a text file.
        /// </summary>
        public virtual string Comment {
            get
            {
                return data.Comment;
            }
            set
            {
                data.Comment = value;
            }
        }
        /// <summary>
        /// Queries whether this trace contains valid data.
        /// </summary>
        public virtual bool Empty
        {
            get
            {
                return data.IsEmpty();
            }
        }
        /// <summary>
        /// Queries whether this trace contains function data.
        /// </summary>
        public virtual bool IsFunction
        {
            get
            {
                return data is TraceDataFunction;
            }
        }

        /// <summary>
        /// Queries the spectrum type from the underlying ITraceData.
        /// Usually converts underlying ISpectrumSaveable.SpectrumType
        /// to SpectrumType.
        /// </summary>
        public virtual SpectrumType TypeOfSpectrum
        {
            get
            {
                TraceDataWithArray trace = data as TraceDataWithArray;
                if (null == trace)
                {
                    return SpectrumType.Unknown;
                }
                return trace.GetSpectrumType();
            }
        }

        /// <summary>
        /// Queries the type of underlying ITraceData.
        /// </summary>
        public virtual TraceType TypeOfTrace
        {
            get
            {
                // The order of the type tests matters if any of these types derive from one
                // another, because the first match wins.
                if (data is TraceData_Interferogram)
                {
                    return TraceType.Interferogram;
                }
                else if (data is TraceData_RawInterferogram)
                {
                    return TraceType.RawInterferogram;
                }
                else if (data is TraceData_OscilloscopeSampling)
                {
                    return TraceType.OscilloscopeSampling;
                }
                else if (data is TraceData_RawSpectrum)
                {
                    return TraceType.RawSpectrum;
                }
                else if (data is TraceDataFunction)
                {
                    return TraceType.Function;
                }
                return TraceType.Spectrum;
            }
        }

        /// <summary>
        /// Gets or sets the contents of the trace.
        /// </summary>
        /// <remarks>
        /// For better performance use <see cref="data"/> instead of this Spectrum property.
        /// This property either returns an instance of something implementing ISpectrum or null. 
        /// <br/>
        /// When the spectrum is returned from a function (see <see cref="TraceDataFunction"/>), 
        /// it will be generated beeing 16384 elements long. 
        /// </remarks>
        public virtual ISpectrum Spectrum
        {
            get
            {
                TraceDataWithArray trace = data as TraceDataWithArray;
                if (null != trace)
                {
                    return trace.GetSpectrum();
                }
                TraceDataFunction function = data as TraceDataFunction;
                if (null != function)
                {
                    // Function traces are evaluated on demand at a fixed 16384 points, and each
                    // call generates a new spectrum.
                    return function.GenerateSpectrum(16384);
                }
                return null;
            }
            set
            {
                // Assigning null clears the trace instead of storing null, which keeps _data
                // non-null.
                if (null == value)
                {
                    Clear();
                    return;
                }
                // The old data is disposed before the copy replaces it. _data is briefly null in
                // between, so the factory call must not read it.
                DisposeOfOldData();
                // A copy is stored, so later changes to the caller's spectrum do not affect this
                // trace.
                this._data = DataFactory.CreateWithCopyOfSpectrum(value);
                // The new data is converted to the owner's current axis units so it matches the
                // other displayed traces.
                UpdateDisplayedTrace();
            }
        }

        private void UpdateDisplayedTrace()
        {
            // Make sure to apply the display settings that are currently in use!
            if (null != Owner && null != Owner.LastUsedDisplaySettings)
            {
                _data.ConvertXAxisDataTo(Owner.LastUsedDisplaySettings.XAxisUnit);
                _data.ConvertYAxisDataTo(Owner.LastUsedDisplaySettings.YAxisScaling, Owner.LastUsedDisplaySettings.YAxisPowerMode);
            }
        }

        private void DisposeOfOldData()
        {
            if (this._data is IDisposable)
            {
                (this._data as IDisposable).Dispose();
                // _data is nulled only for disposable data. Non-disposable data stays in place
                // until it is reassigned.
                this._data = null;
            }
        }

        /// <summary>
        /// Returns the string representation of the current updateOption.
        /// This string presentation can be used with SetUpdateOptionString().
        /// </summary>
        /// <returns></returns>
        public virtual string GetUpdateOptionString()
        {
            return updateOption.ParsableString();
        }

        /// <summary>
        /// Sets the update options of this trace from a string generated by the method GetUpdateOptionString().
        /// </summary>
        /// <param name="value">textual representation described in a TraceMathInterMedExpression.</param>
        /// <param name="deviceManager">The system device manager providing device information while processing the update options.</param>
        /// <returns></returns>
        public virtual void SetUpdateOptionString(string value, IDeviceManagerWithPlugins deviceManager)
        {
            TraceMathParser parser;
            TraceMathIntermediateExpression interMedExp;
            TraceMathExpressionCreator creator;
            IIntermediateTraceMathContext mathContext;
            IOperation newUpdateOption;

            parser = new TraceMathParser();
            // Parsing depends on DisplayedInView, so the current data should be set before the
            // option string is restored.
            interMedExp = parser.Parse(value, DisplayedInView);
            creator = new TraceMathExpressionCreator();
            // When the trace has no owner, Index is -1 and the cast to uint turns it into
            // uint.MaxValue.
            mathContext = new IntermediateTraceMathContext(MathCalculationType.RealTime, DisplayedInView, (uint)Index, deviceManager);
            newUpdateOption = creator.Convert(interMedExp, mathContext);

            SetUpdateOption(newUpdateOption);
        }

        /// <summary>
        /// Returns true, if the update option is WriteFromDevice.
        /// </summary>
        public virtual bool IsWrite()
        {
            return updateOption is WriteFromDevice;
        }

        /// <summary>
        /// Returns true, if the update option is Fix.
        /// </summary>
        public virtual bool IsFix()
        {
            return updateOption is Fix;
        }

        /// <summary>
        /// Sets the update option of this specific trace.
        /// </summary>
        public virtual void SetNewUpdateOption(IOperation newOperation)
        {
            if (null == newOperation)
            {
                throw new ArgumentNullException("newOperation", "An attempt was made to set the new update option of a trace to null. This is not a valid action.");
            }
            SetUpdateOption(newOperation);
        }
        /// <summary>
        /// Every option change rebinds the output to this trace and clears the previous error
        /// message.
        /// </summary>
        private void SetUpdateOption(IOperation newOption)
        {
            updateOption = newOption;
            // The operation must implement IUnaryOperator; otherwise the cast yields null and
            // SetOutput throws.
            MakeThisOperationOutput(updateOption);
            _lastErrorMessage = string.Empty;
        }

        /// <summary>
        /// Sets the update option to Fix.
        /// </summary>
        public virtual void SetToFix()
        {
            SetUpdateOption(new Fix());
        }

        /// <summary>
        /// Sets the update option to WriteFromUpdateSource.
        /// </summary>
        public void SetToWriteFromUpdateSource()
        {
            // Reuses the stored source. UpdateSource must hold the device details from an earlier
            // device option or from configuration.
            SetToWrite(UpdateSource.Serial, UpdateSource.ChannelIndex, UpdateSource.ChannelIdentifier, UpdateSource.WavelengthRange);
        }
        /// <summary>
        /// Sets the update option to Write.
        /// </summary>
        public virtual void SetToWrite(string instrumentSerial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
        {
            SetToUpdateFromDevice(new WriteFromDevice(instrumentSerial, channelIndex, channelIdentifier, wavelengthRange));
        }

        /// <summary>
        /// Sets the update option to Average.
        /// </summary>
        public virtual void SetToAverage(uint numberOfAverages, bool autoFix, string instrumentSerial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
        {
            SetToUpdateFromDevice(new AverageFromDevice(instrumentSerial, channelIndex, channelIdentifier, wavelengthRange, numberOfAverages, autoFix));
        }

        /// <summary>
        /// Sets the update option to one which requires an OSA to deliver new spectral data e.g. WriteFromDevice, AverageFromDevice.
        /// </summary>
        public virtual void SetToUpdateFromDevice(IOperationWithDataFromDevice option)
        {
            Operation operation = option as Operation;
            // The output is bound here, and SetUpdateOption binds it again. option must be an
            // Operation, or the null reaches SetOutput.
            MakeThisOperationOutput(operation);

            // Binary device operations also take this trace as input, so each new device result
            // combines with the current contents.
            if (operation is IBinaryOperator)
            {
                // display updates have be to be triggered for WriteFromDevice and others
                // as soon as there is new data delivered by the device
                if (0 <= Index)
                {
                    (operation as IBinaryOperator).SetInput((uint)this.Index, this.DisplayedInView);
                }
                else
                {
                    (operation as IBinaryOperator).SetInput(this);
                }
            }
            // The source is recorded after the option is set. Only the five device types below
            // update UpdateSource; any other type keeps the previous source.
            SetUpdateOption(operation);

            WriteFromDevice writeOption = operation as WriteFromDevice;
            if (null != writeOption)
            {
                UpdateSource = new Source(writeOption.Serial, writeOption.ChannelIndex, writeOption.ChannelIdentifier, writeOption.WavelengthRange);
            }

            AverageFromDevice averageOption = operation as AverageFromDevice;
            if (null != averageOption)
            {
                UpdateSource = new Source(averageOption.Serial, averageOption.ChannelIndex, averageOption.ChannelIdentifier, averageOption.WavelengthRange);
            }

            MinimumFromDevice minimumOption = operation as MinimumFromDevice;
            if (null != minimumOption)
            {
                UpdateSource = new Source(minimumOption.Serial, minimumOption.ChannelIndex, minimumOption.ChannelIdentifier, minimumOption.WavelengthRange);
            }

            MaximumFromDevice maximumOption = operation as MaximumFromDevice;
            if (null != maximumOption)
            {
                UpdateSource = new Source(maximumOption.Serial, maximumOption.ChannelIndex, maximumOption.ChannelIdentifier, maximumOption.WavelengthRange);
            }

            EnvelopeFromDevice envelopeOption = operation as EnvelopeFromDevice;
            if (null != envelopeOption)
            {
                UpdateSource = new Source(envelopeOption.Serial, envelopeOption.ChannelIndex, envelopeOption.ChannelIdentifier, envelopeOption.WavelengthRange);
            }
        }

        private void MakeThisOperationOutput(IOperation newOperation)
        {
            // An owned trace is addressed by index, so the operation follows its slot in the
            // collection. An unowned trace is addressed by object reference.
            if (0 <= Index)
            {
                newOperation.SetOutput((uint)Index, DisplayedInView);
            }
            else
            {
                newOperation.SetOutput(this);
            }
        }

        /// <summary>
        /// Gets the current update option of this trace.
        /// </summary>
        public virtual IOperation GetUpdateOption()
        {
            return updateOption;
        }

        /// <summary>
        /// Queries whether any operations from current update option depend on a certain trace.
        /// </summary>
        /// <param name="traceIdx">The index of the trace to be tested, if operations of the current update option depend on it or not.</param>
        /// <returns>Returns true, if the given trace index is used by any of the current operation/s.</returns>
        public virtual bool DependsOn(uint traceIdx)
        {
            return updateOption.DependsOn(traceIdx);
        }

        /// <summary>
        /// Executes the current update option to update the state of this trace instance.
        /// </summary>
        /// <param name="traces">The current collection of traces required when the update option depends
        /// on additional traces e.g. Ratio A/B.</param>
        /// <param name="newTrace">Trace data from device</param>
        /// <param name="currentIndex">Index of this trace in the traces collection.</param>
        /// <returns>true when successful.</returns>
        public virtual bool Calculate(ITraceCollection traces, TraceDataWithArray newTrace, uint currentIndex)
        {
            // Shares one lock with Clear and the save methods, so a file write never sees
            // half-updated data.
            lock (_lockObject)
            {
                try
                {
                    // set the ViewOption for new data
                    DisplayView view = DisplayView.Spectrum;
                    // The view comes from the incoming device data, not from this trace's current
                    // data. With no new data, it defaults to Spectrum.
                    if (null != newTrace)
                    {
                        if (newTrace.IsInterferogram())
                        {
                            view = DisplayView.Interferogram;
                        }
                        else if (newTrace.IsRawInterferogram())
                        {
                            view = DisplayView.RawInterferogram;
                        }
                        else if (newTrace.IsOscilloscopeSampling())
                        {
                            view = DisplayView.OscilloscopeSampling;
                        }
                        else if (newTrace.IsRawSpectrum())
                        {
                            view = DisplayView.RawSpectrum;
                        }
                    }

                    RealTimeMathSettings rtMathSettings = new RealTimeMathSettings(traces, view, newTrace);
                    rtMathSettings.XAxisRangeOption = TraceMathExtrapolation.GetRangeFromSpectrum;

                    // Owned traces suppress operation notifications, presumably so the collection
                    // controls when changes are announced.
                    if (Owner != null)
                    {
                        this.updateOption.Notify = false;
                    }

                    // This may throw the exceptions handled below. Only the general case counts as
                    // a failure.
                    this.updateOption.DoOperation(rtMathSettings);

                    // make sure the displayed data is updated
                    data.UpdateDisplayedData();
                    // The option text is kept on the data so it can be written out with the data.
                    data.LastRealTimeUpdateOption = this.GetUpdateOption().ParsableString();
                    this.LastErrorMessage = string.Empty;
                    return true;
                }
                catch (AverageCompletedException)
                {
                    // already completed, change function to DataFix
                    SetToFix();
                    return true;
                }
                catch (CalculationArgumentEmptyException)
                {
                    // unimportant
                    return true;
                }
                catch (ConversionException)
                {
                    // ignore invalid conversion attempts -> The input traces seem to be empty.
                    return true;
                }
                catch (Exception ex)
                {
                    // The message is kept for display, and false tells the caller the update
                    // failed.
                    this.LastErrorMessage = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Queries the unit of the x-axis.
        /// </summary>
        public virtual RalleLin.Unit DisplayedXAxisUnit()
        {
            return data.GetXAxisUnit();
        }

        /// <summary>
        /// Queries the unit of the y-axis.
        /// </summary>
        public virtual RalleLin.Unit DisplayedYAxisUnit()
        {
            return data.GetYAxisUnit();
        }

        /// <summary>
        /// Clears the internally stored spectrum data and sets the trace name and comments to the empty string.
        /// </summary>
        /// <param name="needUserConfirmation">True, if the user is to be asked for confirmation before the trace is cleared.</param>
        public virtual void Clear(bool needUserConfirmation)
        {
            // The user is asked only when the trace has data, and the default button is No.
            // Declining leaves both the data and LastErrorMessage untouched.
            if (!Empty && needUserConfirmation && System.Windows.Forms.DialogResult.Yes !=
                System.Windows.Forms.MessageBox.Show(Resources.MSG_ClearAllDataInActiveTrace_ProceedQuestion,
                                   Resources.MSG_ConfirmationNeeded,
                                   System.Windows.Forms.MessageBoxButtons.YesNo,
                                   System.Windows.Forms.MessageBoxIcon.Exclamation,
                                   System.Windows.Forms.MessageBoxDefaultButton.Button2))
            {
                return;
            }
            LastErrorMessage = string.Empty;
            Clear();
        }
        /// <summary>
        /// Clears the internally stored spectrum data.
        /// </summary>
        private void Clear()
        {
            lock (_lockObject)
            {
                // An undo snapshot is taken only for non-empty owned traces, so clearing an empty
                // trace adds no undo step.
                if (null != Owner && true != Empty)
                    Owner.PushUndo((uint)Owner.IndexOf(this));

                // Name and comment are saved because data.Clear() may reset them. The user keeps
                // the label after a clear.
                string comment = this.Comment;
                string name = this.Name;

                data.Clear();

                this.Comment = comment;
                this.Name = name;
                // Only fixed traces are reset to hidden on the left axis. Live traces keep their
                // display state and will refill.
                if (IsFix())
                {
                    this.Axis = PlotAxis.Left;
                    this.Show = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the trace viewing options, such as whether the trace is visible in the graph display,
        /// it's color and to which s-axis it's bound.
        /// </summary>
        public virtual XElement Configuration
        {
            get
            {
                XElement conf = new XElement(m_xmlConfElementName);
                // Colour is stored as a signed ARGB integer and read back with int.TryParse.
                conf.Add(new XElement("Color", Color.ToArgb()));

                // manage visibility: Axis shows the axis assignment, Show shows the visibility
                int tmpShow = 0;
                if (Show)
                {
                    // Bit 1 means visible and bit 0 means right axis. For example, a visible trace
                    // on the right axis writes 3. The setter decodes the same bits.
                    tmpShow |= 0x2;
                }
                if (Axis == PlotAxis.Right)
                {
                    tmpShow |= 0x1;
                }
                conf.Add(new XElement("Show", tmpShow));

                // Update Options
                conf.Add(new XElement("UpdateOption", updateOption.ParsableString()));

                // Position of the trace within the trace collection as a safeguard
                conf.Add(new XElement("Index", this.Index));

                return conf;
            }
            set
            {
                if (null == value)
                {
                    return;
                }

                // check, if ShowOptions is set at current level or as child element
                XElement showOptions = null;
                // Accepts either the ShowOptions element itself or a parent that contains it. Null
                // or missing options leave every setting unchanged.
                if (m_xmlConfElementName.Equals(value.Name.ToString()))
                {
                    showOptions = value;
                }
                else
                {
                    showOptions = value.Element(m_xmlConfElementName);
                }
                if (null == showOptions)
                {
                    return;
                }

                XElement color = showOptions.Element("Color");
                // Each field is applied only if present and parseable, so partial configurations
                // keep the current values for the rest.
                if ((null != color) && (int.TryParse(color.Value, out int argb)))
                {
                    this.Color = Color.FromArgb(argb);
                }

                XElement show = showOptions.Element("Show");
                if ((null != show) && (int.TryParse(show.Value, out int showVal)))
                {
                    this.Show = 0 != (showVal & 0x2);
                    this.Axis = 0 == (showVal & 0x1) ? PlotAxis.Left : PlotAxis.Right;
                }

                XElement index = showOptions.Element("Index");
                if ((null != index) && (int.TryParse(index.Value, out int desigIndex)))
                {
                    this.DesignatedIndex = desigIndex;
                }

                // The update option is applied last, so DesignatedIndex and the visual settings
                // are already in place.
                XElement updateOption = showOptions.Element("UpdateOption");
                if (null != updateOption)
                {
                    try
                    {
                        // An option with child elements uses the older format and is built by the
                        // legacy factory. Plain text is parsed as an expression.
                        if (updateOption.HasElements)
                        {
                            LegacyTraceOptionFactory factory = new LegacyTraceOptionFactory();
                            IOperation operation = factory.CreateOption(updateOption);
                            if (operation is IOperationWithDataFromDevice)
                            {
                                // Device options go through SetToUpdateFromDevice so the input
                                // binding and UpdateSource are set as well.
                                SetToUpdateFromDevice(operation as IOperationWithDataFromDevice);
                            }
                            else
                            {
                                SetUpdateOption(operation);
                            }
                        }
                        else
                        {
                            // No device manager is passed while loading.
                            SetUpdateOptionString(updateOption.Value, null);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating where this spectrum got its data from.
        /// </summary>
        public Source UpdateSource { get { return _source; } set { _source = value; } }

        /// <summary>
        /// Loads a spectrum from a Fourier Transform Spectrometer (FTS) library buffer.
        /// </summary>
        /// <param name="traceBufferIdx">Index of a buffer owned by the FTS library, typically a LibraryTrace buffer.</param>
        /// <returns>A Trace instance containing a copy of the data of the selected system buffer.</returns>
        public static Trace LoadFromFTSLib(uint traceBufferIdx)
        {
            // Indices from NumberOfTraceBuffers() upward are rejected before the library buffer is
            // read.
            if (traceBufferIdx >= LibraryTrace.NumberOfTraceBuffers())
            {
                throw new ArgumentOutOfRangeException(string.Format("The argument 'Trace.LoadFromFTSLib' was out of range ({0})", traceBufferIdx));
            }

            // Spectrum reads a wrapped array trace, so it yields a SpectrumBase.
            Trace dstTrace = new Trace(TraceDataWithArray.Wrap(SpectrumFactory.CreateSpectrum(LibraryTrace.GetTrace(traceBufferIdx))));
            SpectrumBase spectrum = dstTrace.Spectrum as SpectrumBase;
            // if no log exist, create an empty one as wrappers don't have this data
            if (null == spectrum.Log)
            {
                // Creating the log ensures the configuration lookup below cannot dereference a
                // null log.
                spectrum.Log = new SpectrumLog(spectrum);
            }

            if (null != spectrum.Log && null != spectrum.Log.Configuration)
            {
                dstTrace.Configuration = spectrum.Log.Configuration;
                // A loaded buffer must not keep updating live from a device, so any option
                // containing "Write" is frozen.
                if (dstTrace.GetUpdateOptionString().Contains("Write"))
                {
                    dstTrace.SetUpdateOptionString("Fixed", null);
                }
            }

            return dstTrace;
        }

        /// <summary>
        /// Writes the data of <see cref="data"/> using the given format to a new file.
        /// The file will be overwritten if it already exists.
        /// </summary>
        /// <param name="fileNameAndPath">path and filename under which the file will be created.</param>
        /// <param name="fileFormat">The format used to write the file.</param>
        public virtual void SaveToFile(string fileNameAndPath, SpectrumFileFormat fileFormat)
        {
            lock (_lockObject)
            {
                data.SaveToFile(fileNameAndPath, fileFormat);
            }
        }
        /// <summary>
        /// Writes the data of <see cref="data"/> using the given format to a new file.
        /// The file will be overwritten if it already exists.
        /// </summary>
        /// <param name="fileNameAndPath">path and filename under which the file will be created.</param>
        /// <param name="fileFormat">The format used to write the file.</param>
        /// <param name="optionsForSavingTextFile">The settings for text files.</param>
        public virtual void SaveToFile(string fileNameAndPath, SpectrumFileFormat fileFormat, TextFileOptions optionsForSavingTextFile)
        {
            // optionsForSavingTextFile is not passed on, so this overload writes the same output
            // as the two-argument one.
            lock (_lockObject)
            {
                data.SaveToFile(fileNameAndPath, fileFormat);
            }
        }
        /// <summary>
        /// Calls the asynchronous spectrum save method.
        /// </summary>
        /// <param name="fileName">The file path and name to write the spectrum to.</param>
        /// <param name="format">Which file format should be used to write the spectrum?</param>
        /// <param name="fileIO">Usually members of this struct are being written from the VI.</param>
        public virtual void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format, AsynchronousFileIOData fileIO)
        {
            lock (_lockObject)
            {
                // Unsubscribing before subscribing prevents duplicate handlers when this method is
                // called repeatedly.
                data.FileWriteProgress -= OnFileWriteProgress;
                data.FileWriteProgress += OnFileWriteProgress;
                data.SaveToFileAsynchronously(fileName, format, fileIO);
            }
        }

        private void OnFileWriteProgress(object sender, FileIOProgressEventArgs e)
        {
            // Progress is forwarded with the data's sender, not this trace.
            if (FileWriteProgress != null)
            {
                FileWriteProgress(sender, e);
            }
        }

        // used to make the isBusy parameter of the fileIOData thread safe
        object _lockObject = new object();

        /// <summary>
        /// Returns an alphabetical string representation of the trace index conforming with spectrum view.
        /// </summary>
        /// <param name="index">Index of the trace.</param>
        /// <param name="view">The display view the trace belongs to.</param>
        /// <returns>Alphabetical index, e.g. "A", associated with the trace.</returns>
        public static string GetLetterStringFromIndex(uint index, DisplayView view)
        {
            if (view == DisplayView.Spectrum)
            {
                // Spectrum and raw spectrum views use letters: 0 gives "A" and 25 gives "Z". Above
                // 25 the result is no longer a letter.
                return new string((char)(65 + index), 1);
            }
            else if (view == DisplayView.Interferogram)
            {
                // Interferogram-type views use one-based numbers, so 0 gives "1".
                return (index + 1).ToString();
            }
            else if (view == DisplayView.RawInterferogram)
            {
                return (index + 1).ToString();
            }
            else if (view == DisplayView.OscilloscopeSampling)
            {
                return (index + 1).ToString();
            }
            else if (view == DisplayView.RawSpectrum)
            {
                return new string((char)(65 + index), 1);
            }
            else
            {
                // Any other view throws.
                throw new System.NotImplementedException("Only Spectrum and Interferogram view are implemented.");
            }
        }
    }
}
