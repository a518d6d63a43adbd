using System;
using System.Linq;
using RalleLin;
using RalleLin.AutoSaveData;
using RalleLin.Data;
using RalleLin.TraceMath;
using System.IO;


namespace RalleLin
{
	/// <summary>
	///		Object for handling the long term storage of measured Spectra from a given <see cref="IAutoSaveSource">auto save source</see>.
	///		<para/>The different settings that can be specified are given by the <see cref="RalleLin.AutoSaveData.AutoSaveItem"/> class; they are subject to the restrictions of the same.
	/// </summary>
	public class AutoSaveController : IEquatable<AutoSaveController>, IDisposable
	{
		/// <summary>
		///		Ensures the unit has the given settings, and is properly connected.
		/// </summary>
		/// <param name="source">the unit generating spectra that you would like to save.</param>
		/// <param name="settings">an object containing the saving parameters.</param>
		public AutoSaveController(IAutoSaveSource source, AutoSaveItem settings)
			: this(source, settings, true)
		{
		}

		/// <summary>
		///		Ensures the unit has the given settings, and is properly connected.
		/// </summary>
		/// <param name="source">the unit generating spectra that you would like to save.</param>
		/// <param name="settings">an object containing the saving parameters.</param>
		/// <param name="isSavingSource">if true, the controller will save the source of the trace as well as the trace.</param>
		public AutoSaveController(IAutoSaveSource source, AutoSaveItem settings, bool isSavingSource)
		{
			// The source is attached before m_options exists; Setup later reads the source for the
			// detector id, so this order matters.
			UpdateSource(source);

			m_options = new RalleLin.AutoSaveData.AutoStoreOptions();
			m_timing = new AutoSave_Timing();
			m_averagedTrace = null;

			// Settings are applied after the options and timing objects are created, since every
			// property setter writes into m_options.
			Setup(settings);

			// Set last so it acts on the source attached above.
			IsSavingSource = isSavingSource;
		}

		/// <summary>
		///		Sets the timing object for the controller.
		/// </summary>
		/// <param name="newTime"></param>
		public void SetTiming(AutoSave_Timing newTime)
		{
			m_timing = newTime;
		}

		#region IDisposable Members

		/// <summary>
		///		Ensure all managed and unmanaged resources are properly removed.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		///		Destructor, calls Dispose Method.
		/// </summary>
		~AutoSaveController()
		{
			Dispose(false);
		}

		/// <summary>
		///		Ensure all managed and unmanaged resources are properly removed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated Dispose calls are ignored.
			if (_isDisposed)
			{
				return;
			}

			// The averaged trace is released only on explicit Dispose, not from the finaliser.
			if (disposing)
			{
				// Release managed resources by setting them to null
				// Call dispose on other managed objects.
				// Remove object's event handlers.
				DisposeAveragedTrace();
			}

			// Free unmanaged resources.

			_isDisposed = true;
		}

		#endregion

		/// <summary>
		///		Sets the relevant data on the File Controller with the relevant settings extracted from AutoSaveItem.
		/// </summary>
		/// <param name="settings">the new settings.</param>
		public void Setup(AutoSaveItem settings)
		{
			Directory = settings.FileDirectory;
			FileFormat = settings.FileFormat;
			// Adds a "_id_" fragment only when the OSA has more than one channel, keeping file
			// names distinct per detector.
			FilePrefix = settings.FilePrefix + GetDetectorId();
			FileSuffix = settings.FileSuffix;
			UseTimeStamp = settings.UseTimestampInsteadIfFileIndex;
			// A negative index wraps to a large value in the unchecked cast.
			CurFileIndex = (UInt32)settings.CurrentFileIndex;

			// When the limit is off, Duration_ms keeps its previous value rather than being reset.
			if (settings.LimitTimeForAutoSaving)
			{
				// Example: 1 h 30 min gives 3600000 + 1800000 = 5400000 ms.
				Duration_ms = (UInt32)(settings.LimitTimeForAutoSavingHours * 60 * 60 * 1000 +
									   settings.LimitTimeForAutoSavingMinutes * 60 * 1000);
			}

			// Both intervals are cleared first so only the selected mode is non-zero.
			SaveInterval_ms = 0;
			SaveInterval_updates = 0;

			if (settings.LimitTimeBetweenSaves == AutoSaveInterval.Time)
			{
				// Example: 0 h 1 min 2.5 s gives 60000 + 2500 = 62500 ms; fractional milliseconds
				// are truncated.
				SaveInterval_ms = (UInt32)(settings.LimitBetweenSavesHours * 60 * 60 * 1000 +
										   settings.LimitBetweenSavesMinutes * 60 * 1000 +
										   (int)(settings.LimitBetweenSavesSeconds * 1000.0));
			}
			else if (settings.LimitTimeBetweenSaves == AutoSaveInterval.Updates)
			{
				SaveInterval_updates = (UInt32)(settings.LimitBetweenSavesUpdates);
			}

			IntervalAction = settings.IntervalAction;

			// Zero means no limit on files per subdirectory.
			if (settings.MaxFilesPerDirectory > 0 && settings.LimitFilesPerSubDirectory)
			{
				FilesPerSubDirectory = (UInt32)(settings.MaxFilesPerDirectory);
			}
			else
			{
				FilesPerSubDirectory = 0;
			}

		}

		/// <summary>
		///		Gets the unique identifier to append to each file's name, if any.
		/// </summary>
		/// <returns></returns>
		private string GetDetectorId()
		{
			var ret = string.Empty;
			AutoSaveSource_Channel channelSource = this.m_source as AutoSaveSource_Channel;
			if (channelSource != null && channelSource.device != null)
			{
				OSA osa = channelSource.device as OSA;
				if (osa != null && osa.OSAChannels.Length > 1)
				{
					// The channel index selects which channel interface supplies the detector
					// identifier.
					var detectorIdentifier = osa.GetDeviceInterface().ChannelInterfaces[(int)channelSource.channel.ChannelIndex].ChannelDescription.GetDetectorIdentifier();
					ret = "_" + detectorIdentifier + "_";
				}
			}
			return ret;
		}

		#region IEquatable<AutoSaveController> Members

		/// <summary>
		///		Specifies a value for managing the current equality.
		/// </summary>
		/// <param name="other">the object to compare to.</param>
		/// <returns>true if the objects are the same.</returns>
		public bool Equals(AutoSaveController other)
		{
			if (other == null)
			{
				return false;
			}

			// Source is dereferenced, so a controller with a null source throws here.
			if (!this.Source.Equals(other.Source))
			{
				return false;
			}

			if (!this.Directory.Equals(other.Directory))
			{
				return false;
			}

			if (!this.FilePrefix.Equals(other.FilePrefix))
			{
				return false;
			}

			if (!this.FileSuffix.Equals(other.FileSuffix))
			{
				return false;
			}

			if (this.FileFormat != other.FileFormat)
			{
				return false;
			}

			if (this.Duration_ms != other.Duration_ms)
			{
				return false;
			}

			if (this.FilesPerSubDirectory != other.FilesPerSubDirectory)
			{
				return false;
			}

			if (this.SaveInterval_ms != other.SaveInterval_ms)
			{
				return false;
			}

			if (this.SaveInterval_updates != other.SaveInterval_updates)
			{
				return false;
			}

			if (this.IntervalAction != other.IntervalAction)
			{
				return false;
			}

			if (this.UseTimeStamp != other.UseTimeStamp)
			{
				return false;
			}

			// could compare curFileIndex, but we don't want to pick out
			// auto save controllers based on that.

			// assume true if we haven't gone false yet.
			return true;
		}

		#endregion

		/// <summary>
		///		Ability to use the equivalent of the typed Equals function, with common object.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// check if the object is null or not of the correct type.
			if (obj == null || !(obj is AutoSaveController))
			{
				return false;
			}
			AutoSaveController asaObj = obj as AutoSaveController;
			return Equals(asaObj);
		}

		/// <summary>
		///		Gets the hash code.
		/// </summary>
		/// <returns>the hashcode.</returns>
		public override int GetHashCode()
		{
			// Hash uses only the source, consistent with Equals requiring equal sources; it throws
			// when the source is null.
			return m_source.GetHashCode();
		}

		#region properties
		/// <summary>
		///		Gets or sets the owner of the controller.
		/// </summary>
		/// <value>The owner.</value>
		public IAutoSaveManager Owner
		{
			get { return m_owner; }
			set { m_owner = value; }
		}
		/// <summary>
		/// 	Gives the current source of spectrum events.
		/// </summary>
		public IAutoSaveSource Source
		{
			get { return m_source; }
			set { UpdateSource(value); }
		}

		/// <summary>
		///		Sets the value indicating whether the source is saving as well as the
		///		trace. Only applies if the Source object is an AutoSaveSource_Channel. Default is true.
		/// </summary>
		public bool IsSavingSource
		{
			// Only a setter; it has effect only for an AutoSaveSource_Channel source.
			set
			{
				if (m_source != null && m_source is AutoSaveSource_Channel)
				{
					(m_source as AutoSaveSource_Channel).isSavingSource = value;
				}
			}
		}

		/// <summary>
		///		Gets a value indicating whether the controller is still running.
		/// </summary>
		public bool Running
		{
			// The controller counts as running only while an owner is set; clearing Owner stops it
			// on the next update.
			get { return m_owner != null; }
		}
		/// <summary>
		///		Gets the error that occurred if the controller has stopped (is not Running) due to an error.
		/// </summary>
		public string ErrorMessage
		{
			get { return string.Empty; }
		}
		/// <summary>
		///		Property for the Directory Path - wrapper for the options object.
		/// </summary>
		public string Directory
		{
			get { return m_options.Directory; }
			set { m_options.Directory = value; }
		}
		/// <summary>
		///		Property for the File Prefix - wrapper for the options object.
		/// </summary>
		public string FilePrefix
		{
			get { return m_options.FilePrefix; }
			set { m_options.FilePrefix = value; }
		}
		/// <summary>
		///		Property for the File Suffix - wrapper for the options object.
		/// </summary>
		public string FileSuffix
		{
			get { return m_options.FileSuffix; }
			set { m_options.FileSuffix = value; }
		}
		/// <summary>
		///		Property for the Time Stamp opt - wrapper for the options object.
		/// </summary>
		public bool UseTimeStamp
		{
			get { return m_options.UseTimeStamp; }
			set { m_options.UseTimeStamp = value; }
		}
		/// <summary>
		///		Property for the number of files saved into a directory - wrapper for the options object.
		/// </summary>
		public UInt32 FilesPerSubDirectory
		{
			get { return m_options.FilesPerSubDirectory; }
			set { m_options.FilesPerSubDirectory = value; }
		}
		/// <summary>
		///		Property for the Current file index - wrapper for the options object.
		/// </summary>
		public UInt32 CurFileIndex
		{
			get { return m_options.CurFileIndex; }
			set { m_options.CurFileIndex = value; }
		}
		/// <summary>
		///		Property for the Save Interval in ms - wrapper for the options object.
		/// </summary>
		public UInt32 SaveInterval_ms
		{
			get { return m_options.SaveInterval_ms; }
			set { m_options.SaveInterval_ms = value; }
		}
		/// <summary>
		///		Property for the Save Interval in updates - wrapper for the options object.
		/// </summary>
		public UInt32 SaveInterval_updates
		{
			get { return m_options.SaveInterval_updates; }
			set { m_options.SaveInterval_updates = value; }
		}
		/// <summary>
		///		Property for the Save Interval Action - wrapper for the options object.
		/// </summary>
		public SaveIntervalAction IntervalAction
		{
			get { return m_options.IntervalAction; }
			set { m_options.IntervalAction = value; }
		}
		/// <summary>
		///		Property for the Save Duration - wrapper for the options object.
		/// </summary>
		public UInt32 Duration_ms
		{
			get { return m_options.SaveDuration_ms; }
			set { m_options.SaveDuration_ms = value; }
		}
		/// <summary>
		///		Property for the File Format - wrapper for the options object.
		/// </summary>
		public SpectrumFileFormat FileFormat
		{
			get { return m_options.FileFormat; }
			set { m_options.FileFormat = value; }
		}
		/// <summary>
		///		Property for the Save XAxis Unit - wrapper for the options object.
		/// </summary>
		public DisplaySettings SaveUnit
		{
			get { return m_options.SaveUnit; }
			set { m_options.SaveUnit = value; }
		}
		/// <summary>
		///		Property for the Averaged Trace.
		/// </summary>
		public Trace AveragedTrace
		{
			get { return m_averagedTrace; }
			set { m_averagedTrace = value; }
		}

		#endregion

		#region Data handlers

		/// <summary>
		///	Event Handler for the Trace Spectrum Updated Event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUpdatedData(object sender, SpectrumUpdateEventArgs e)
		{
			// Once stopped, the handler detaches itself from the source via the Source setter.
			if (!Running)
			{
				// It has been removed or is going to be removed due to errors.
				Source = null;
				return;
			}

			ISpectrum inputData = e.Data;
			// The new spectrum joins the average before the save decision, so a saved average
			// includes the current update.
			if (ShouldAverageSpectrum())
			{
				UpdateAverage(inputData);
			}
			bool save = ShouldSaveSpectrum(inputData);

			if (!save)
			{
				// A timed-out controller is disabled through its owner, which is non-null here
				// because Running was checked.
				if (m_timing.IsTimeOut(inputData, m_options))
				{
					// The saving period is over; stop this controller.
					m_owner.Disable(this);
				}
				return;
			}

			try
			{
				ISpectrum dataToSave = GetSpectrumToSave(inputData);
				// m_options is passed by ref so the file-name helper can advance the file index.
				string fileName = AutoSave_FileName.GetFileName(ref m_options, dataToSave);

				// Falls back to the spectrum's own units when no save unit is set or the x unit
				// cannot be converted.
				if (CanConvertSpectrumToPreferredUnits(dataToSave))
				{
					Unit preferredYAxisUnit = UnitConversions.GetEquivalentUnit(dataToSave.yAxisUnit, SaveUnit.YAxisScaling,
																				 SaveUnit.YAxisPowerMode);
					dataToSave.Save(fileName, SaveUnit.XAxisUnit, preferredYAxisUnit, m_options.FileFormat);
				}
				else
				{
					dataToSave.Save(fileName, m_options.FileFormat);
				}

				// Timing and the average reset only after a successful save; on IOException both
				// stay so the next update retries.
				m_timing.UpdateTimings_AfterFileSave(dataToSave);
				UpdateAverageAfterSave();
			}
			catch (IOException)
			{
				// The directory must be unavailable, and we haven't put anything
				// in the queue; nothing to do except try again next update.
			}
		}
		/// <summary>
		///		Updates the current source and moves the update handler to it.
		/// </summary>
		private void UpdateSource(IAutoSaveSource newSource)
		{
			// set the event handler properly.
			if (m_source != null)
			{
				// The old handler is removed first so a source never fires into this controller
				// twice.
				m_source.OnSpectrumUpdated -= new EventHandler<SpectrumUpdateEventArgs>(OnUpdatedData);
			}
			m_source = newSource;
			if (m_source != null)
			{
				m_source.OnSpectrumUpdated += new EventHandler<SpectrumUpdateEventArgs>(OnUpdatedData);
			}
		}
		/// <summary>
		///		Determine whether the data should be averaged.
		/// </summary>
		/// <returns>true if the data should be averaged, false otherwise.</returns>
		private bool ShouldAverageSpectrum()
		{
			// Averaging needs Average mode plus a time interval or more than one update per save;
			// one update per save has nothing to average.
			return (m_options.IntervalAction == SaveIntervalAction.Average &&
						 (m_options.SaveInterval_ms > 0 || m_options.SaveInterval_updates > 1));
		}

		/// <summary>
		///		Determine whether the acquired spectra should be saved to the file system.
		/// </summary>
		/// <param name="acquiredSpectrum">the spectrum acquired from the source.</param>
		/// <returns>true if the spectrum should be saved, false otherwise.</returns>
		private bool ShouldSaveSpectrum(ISpectrum acquiredSpectrum)
		{
			// Null or empty spectra are never saved and do not advance timing.
			if (acquiredSpectrum == null || acquiredSpectrum.Length == 0u)
			{
				// Fail silently if this happens
				return false;
			}

			return m_timing.ShouldSaveSpectrum(acquiredSpectrum, m_options);
		}

		/// <summary>
		///		Update the averaged spectrum data given a new acquired spectrum.
		/// </summary>
		/// <param name="acquiredSpectrum"></param>
		private void UpdateAverage(ISpectrum acquiredSpectrum)
		{
			if (m_averagedTrace == null)
			{
				// The first spectrum seeds the average as-is.
				m_averagedTrace = new Trace();
				m_averagedTrace.Spectrum = acquiredSpectrum;
				return;
			}
			// Otherwise, average it with the new one.
			try
			{
				AverageOfTrace averageFunction = new AverageOfTrace();
				// With a fixed update count above 2 that count is the weight; otherwise the
				// running count is AverageNum + 1.
				if (m_options.SaveInterval_updates > 2)
				{
					// This number is already one less than the number
					// of the next update because the base trace was averaged
					// once anyway when it was created.
					averageFunction.NumberOfAverages = m_options.SaveInterval_updates;
				}
				else
				{
					averageFunction.NumberOfAverages = m_averagedTrace.Spectrum.AverageNum + 1;
				}

				// A copy of the input is averaged so the source spectrum is not altered.
				averageFunction.SetInput(new TraceArgument(
					TraceDataWithArray.CreateWithCopyOfSpectrum(acquiredSpectrum)));

				averageFunction.SetOutput(new TraceArgument(m_averagedTrace));

				averageFunction.DoOperation(new TraceMathSettings(null, DisplayView.Spectrum));
				// The average carries the time stamps of the latest spectrum, which is what file
				// naming and timing read.
				m_averagedTrace.Spectrum.TimeStamp = acquiredSpectrum.TimeStamp;
				m_averagedTrace.Spectrum.TimeStampUTC = acquiredSpectrum.TimeStampUTC;
			}
			catch (System.Exception)
			{
				// Any averaging failure restarts the average from the current spectrum.
				m_averagedTrace = new Trace();
				m_averagedTrace.Spectrum = acquiredSpectrum;
			}
		}

		/// <summary>
		///		Effectively clears the averaged spectrum data.
		/// </summary>
		private void DisposeAveragedTrace()
		{
			var disposer = m_averagedTrace as IDisposable;
			if (disposer != null)
			{
				disposer.Dispose();
			}
			m_averagedTrace = null;
		}
		/// <summary>
		///		Clears the averaged spectrum data when a new 'start' spectrum is required.
		/// </summary>
		private void UpdateAverageAfterSave()
		{
			DisposeAveragedTrace();
		}
		/// <summary>
		///		Determines which spectrum to save depending on if we're averaging.
		/// </summary>
		/// <param name="acquiredSpectrum"></param>
		/// <returns></returns>
		private ISpectrum GetSpectrumToSave(ISpectrum acquiredSpectrum)
		{
			// Falls back to the raw spectrum when not averaging or nothing has been averaged yet.
			if (!ShouldAverageSpectrum() ||
				m_averagedTrace == null || m_averagedTrace.Empty)
			{
				// Just save the spectrum.
				return acquiredSpectrum;
			}
			else
			{
				// Save the averaged spectrum.
				return m_averagedTrace.Spectrum;
			}
		}
		/// <summary>
		///		returns true if the acquired spectra is able to converted to the given settings.
		/// </summary>
		/// <param name="acquiredSpectrum"></param>
		/// <returns></returns>
		private bool CanConvertSpectrumToPreferredUnits(ISpectrum acquiredSpectrum)
		{
			if (SaveUnit == null || null == SaveUnit.XAxisUnit)
			{
				return false;
			}

			if (!acquiredSpectrum.xAxisUnit.CanConvertTo(SaveUnit.XAxisUnit))
			{
				return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		///		The source of spectrum events that will be saved.
		/// </summary>
		private IAutoSaveSource m_source;
		/// <summary>
		///		The stored options, tested for equality.
		/// </summary>
		private AutoStoreOptions m_options;
		/// <summary>
		///		The timing data, updated every update.
		/// </summary>
		private AutoSave_Timing m_timing;
		/// <summary>
		///		Contains the averaged Spectrum data, if necessary.
		/// </summary>
		private Trace m_averagedTrace;
		/// <summary>
		///		The auto save manager that owns the controller; if null, it is removed.
		/// </summary>
		private IAutoSaveManager m_owner;

		/// <summary>
		///		To detect redundant calls
		/// </summary>
		private bool _isDisposed;
	}
}
