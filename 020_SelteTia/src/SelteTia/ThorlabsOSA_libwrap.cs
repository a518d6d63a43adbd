/*
 * Wraps native spectrometer library calls in managed classes. Settings classes hold a pointer to a
 * native record that is either owned (zeroed by calloc here and freed on Dispose) or borrowed from
 * the library for one spectrometer index 0 to 7 and never freed by them; a flag set in each
 * constructor records which. Many query methods pass a stored index to a native call and then call
 * GC.KeepAlive(this) so the object stays reachable until the call returns. File I/O converts paths
 * to UTF-8 before each native call, and FunctionFit wraps native function pointers in FTSFunc
 * objects.
 */
namespace SelteTia
{
   using System;
   using System.Runtime.CompilerServices;
   using System.Runtime.ExceptionServices;
   using System.Runtime.InteropServices;
   using System.Runtime.Versioning;

   public partial class DeviceLocator
   {
      /// <summary>
      /// Kept in a field so the delegate handed to native code stays reachable as long as this
      /// DeviceLocator does; a delegate referenced only by native code could be collected while the
      /// library still calls it.
      /// </summary>
      private SelteTia.ContinuousProcessingMsgCallback OnInitializationCallback;

      public unsafe DeviceLocator()
      {
         // Created once per instance, so every InitializeSpectrometers call passes the same
         // delegate.
         this.OnInitializationCallback = new SelteTia.ContinuousProcessingMsgCallback(this.OnInitializationProgressCB);
      }

      public virtual event EventHandler<SelteTia.ContinuousProcessingCallbackWithMessageEventArgs> OnInitializationProgress;

      protected virtual void raise_OnInitializationProgress(object sender, SelteTia.ContinuousProcessingCallbackWithMessageEventArgs e)
      {
         // Copies the event into a local first, so an unsubscribe between the null check and the
         // call cannot leave a null handler to invoke.
         EventHandler<SelteTia.ContinuousProcessingCallbackWithMessageEventArgs> eventHandler = this.OnInitializationProgress;
         if (eventHandler != null)
         {
            eventHandler(sender, e);
         }
      }

      public virtual event EventHandler<SelteTia.ContinuousProcessingCallbackWithMessageEventArgs> OnInitializationDone;

      /// <summary>
      /// Same copy-then-check pattern as raise_OnInitializationProgress.
      /// </summary>
      protected virtual void raise_OnInitializationDone(object sender, SelteTia.ContinuousProcessingCallbackWithMessageEventArgs e)
      {
         EventHandler<SelteTia.ContinuousProcessingCallbackWithMessageEventArgs> eventHandler = this.OnInitializationDone;
         if (eventHandler != null)
         {
            eventHandler(sender, e);
         }
      }

      /// <summary>
      /// Hands the stored callback to native initialization and returns its code;
      /// GC.KeepAlive(this) keeps this object, and with it the delegate field, alive until the
      /// native call has returned.
      /// </summary>
      public unsafe int InitializeSpectrometers()
      {
          int result = Module1.FTS_InitializeSpectrometers_ext(LibDeviceInterface.GetNativeCallbackMsg(this.OnInitializationCallback));
         GC.KeepAlive(this);
         return result;
      }

      public void StopAllRetrievalsOnGUIClose() {
          Module1.FTS_StopOnGUIClose();
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Fixed at 8, the same bound the settings constructors enforce by accepting indexes 0 to 7.
      /// </summary>
      public static uint MaximumNumberOfInstruments {
         get
         {
            return 8;
         }
      }

     /// <summary>
     /// Maps a display string to a numeric source code by exact match, tried in order; the last
     /// case accepts any text between the prefix and the suffix. A string that matches none of
     /// them, e.g. "Laser", sends ushort.MaxValue to the native setup, and a null string throws
     /// NullReferenceException at the first Equals.
     /// </summary>
     public static OperationResult ConfigureVirtualRedstoneSpectrometer(int specIndex, string sourceType_str) {
            ushort usr;
            if (sourceType_str.Equals("Laser (632.9918 nm)"))
                usr = 5;
            else if (sourceType_str.Equals("Laser (1532.8323 nm)"))
                usr = 0;
            else if (sourceType_str.Equals("SLD (1550.0 nm)"))
                usr = 1;
            else if (sourceType_str.Equals("Laser (4600.0 nm)"))
                usr = 2;
            else if (sourceType_str.Equals("Blackbody (1500K)"))
                usr = 3;
            else if (sourceType_str.StartsWith("Blackbody (1500K), H") && sourceType_str.EndsWith("O Absorption"))
                usr = 4;
            else
                usr = ushort.MaxValue;

            return new OperationResult(Module1.FTS_SetupVirtualRedstoneSource((ushort)specIndex, usr));
        }

        public static unsafe OperationResult ConfigureVirtualRedstoneSpectrometerFromSPF2(int specIndex, string fileFullPath)
        {
            // Copies the path into unmanaged ANSI memory for the native call and frees it right
            // after, so the pointer must not be kept beyond this method.
            sbyte* file_name = (sbyte*)(void*)Marshal.StringToHGlobalAnsi(fileFullPath);
            int result = Module1.FTS_SetupVirtualRedstoneSourceFromSPF2((ushort)specIndex, file_name);
            Marshal.FreeHGlobal(new IntPtr((void*)file_name));
            return new OperationResult(result);
        }
   }

   internal partial class DeviceProperties : SelteTia.IOSAProperties
   {
      private ushort m_spectrometerIndex;
      private SelteTia.DetectorProperties[] m_detectorProperties;
      
      public virtual SelteTia.IOSAChannelProperties[] ChannelProperties
      {
         get
         {
            return this.m_detectorProperties;
         }
      }

      /// <summary>
      /// Builds one DetectorProperties per channel 0 to 5, each given this spectrometer index, so
      /// ChannelProperties holds six entries.
      /// </summary>
      public DeviceProperties(ushort spectrometerIndex)
      {
         this.m_spectrometerIndex = spectrometerIndex;
         this.m_detectorProperties = new SelteTia.DetectorProperties[6];
         ushort channelIndex = 0;
         do
         {
             this.m_detectorProperties[channelIndex] = new SelteTia.DetectorProperties(this.m_spectrometerIndex, channelIndex);
             channelIndex = (ushort)(channelIndex + 1U);
         }
         while (channelIndex < 6);
      }

      public virtual unsafe string GetSerial()
      {
          // Reads a NUL-terminated string from the start of the native instrument record, decoded
          // with the system ANSI code page that the string(sbyte*) constructor applies.
          return new string((sbyte*)Module1.FTS_GetInstrumentData(this.m_spectrometerIndex));
      }

      public virtual bool HasPressureSensor()
      {
          bool result = Module1.FTS_GetInstrumentProperty_HasPressureSensor(this.m_spectrometerIndex);
         GC.KeepAlive(this);
         return result;
      }

      public virtual bool HasTemperatureSensor()
      {
          bool result = Module1.FTS_GetInstrumentProperty_HasTemperatureSensor(this.m_spectrometerIndex);
         GC.KeepAlive(this);
         return result;
      }

      public virtual bool HasHumiditySensor()
      {
          bool result = Module1.FTS_GetInstrumentProperty_HasHumiditySensor(this.m_spectrometerIndex);
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// Tests flag for equality with one member at a time, so a value matching none of the three
      /// returns false without any native call.
      /// </summary>
      public virtual bool HasSensor(SelteTia.AirMeasurementFlags flag)
      {
         if (flag == SelteTia.AirMeasurementFlags.MeasurePressure)
         {
            return this.HasPressureSensor();
         }
         if (flag == SelteTia.AirMeasurementFlags.MeasureRelativeHumidity)
         {
            return this.HasHumiditySensor();
         }
         if (flag == SelteTia.AirMeasurementFlags.MeasureTemperature)
         {
            return this.HasTemperatureSensor();
         }
         return false;
      }

      public virtual double ReferenceWavelength
      {
         get
         {
             double result = Module1.FTS_GetInstrumentProperty_ReferenceWavelength(this.m_spectrometerIndex);
            GC.KeepAlive(this);
            return result;
         }
      }

      public virtual float SamplesPerReferenceWavel
      {
         get
         {
             float result = Module1.FTS_GetInstrumentProperty_SamplesPerReference(this.m_spectrometerIndex);
            GC.KeepAlive(this);
            return result;
         }
      }

      public virtual bool HasBlockingAimingBeam()
      {
          bool result = Module1.FTS_GetInstrumentProperty_HasBlockingAimingBeam(this.m_spectrometerIndex);
         GC.KeepAlive(this);
         return result;
      }

      public virtual bool IsBlockingAimingBeamOn()
      {
          bool result = Module1.FTS_GetInstrumentProperty_IsBlockingAimingBeamOn(this.m_spectrometerIndex);
         GC.KeepAlive(this);
         return result;
      }
   }

   public partial class FileIOInterface : SelteTia.IFileIO
   {
      /// <summary>
      /// Rejects a null or empty path before the UTF-8 conversion, throwing ArgumentException for
      /// null as well.
      /// </summary>
      public virtual unsafe int CountSpectraInFile(string fileNameAndPath)
      {
         if (string.IsNullOrEmpty(fileNameAndPath))
         {
            throw new ArgumentException("File name must exist", "fileNameAndPath");
         }
          int result = Module1.FTS_CountSpectraInFile(Module1.GetUTF8EncodedFileName(fileNameAndPath));
         GC.KeepAlive(this);
         return result;
      }

      /// <summary>
      /// Both checks run before any native call, so a bad argument throws instead of returning a
      /// code; spectrumToRead goes to the native reader as given.
      /// </summary>
      public virtual unsafe SelteTia.OperationResult ReadSpectrum(SelteTia.SpectrumStruct spec, string fileNameAndPath, uint spectrumToRead)
      {
         if (null == spec)
         {
            throw new ArgumentNullException("spec", "Cannot read to a SpectrumStruct which is null.");
         }
         if (string.IsNullOrEmpty(fileNameAndPath))
         {
            throw new ArgumentException("File name must exist", "fileNameAndPath");
         }
          return new OperationResult(Module1.FTS_ReadSpectrum_indexed(spec.Contents(), Module1.GetUTF8EncodedFileName(fileNameAndPath), spectrumToRead));
      }

      public virtual unsafe SelteTia.OperationResult WriteSpectrum(SelteTia.SpectrumStruct spec, string fileNameAndPath, int fileFormat)
      {
         if (null == spec)
         {
            throw new ArgumentNullException("spec", "Cannot write a null SpectrumStruct to disk.");
         }
         // Creates any missing parent directory before writing; a bare file name gives an empty
         // directory name, so the directory step is skipped.
         string directoryName = System.IO.Path.GetDirectoryName(fileNameAndPath);
         if (!string.IsNullOrEmpty(directoryName) && !System.IO.Directory.Exists(directoryName))
         {
            System.IO.Directory.CreateDirectory(directoryName);
         }
          return new OperationResult(Module1.FTS_WriteSpectrum(spec.Contents(), Module1.GetUTF8EncodedFileName(fileNameAndPath), fileFormat));
      }

      public virtual unsafe SelteTia.OperationResult LoadInstrumentInfo(ushort index, string fileNameAndPath)
      {
          return new OperationResult(Module1.FTS_LoadInstrumentInfo(index, Module1.GetUTF8EncodedFileName(fileNameAndPath)));
      }
   }

   public sealed partial class FTSAcquisitionSettings : IDisposable
   {
      private bool isDisposed;
      /// <summary>
      /// Points at either a zeroed record allocated here or the library's own record for one
      /// spectrometer; ownsoptionsData says which, and only an owned record is freed.
      /// </summary>
      private unsafe acquisition_option_t* options;
      private bool ownsoptionsData;

      [return: MarshalAs(UnmanagedType.I1)]
      private unsafe bool IsAirMeasureFlagSet(int flag)
      {
         // The record's first int is treated as a bit mask of air-measurement flags; the result is
         // true when any bit of flag is set in it.
         return (*(int*)options & flag) != 0;
      }

      private unsafe void AddAirMeasureFlag(int flag)
      {
         *(int*)options |= flag;
      }

      private unsafe void RemoveAirMeasureFlag(int flag)
      {
         *(int*)options &= ~flag;
      }

      public unsafe FTSAcquisitionSettings()
         : base()
      {
          // calloc zeroes the block, so every air-measurement bit starts clear and the three
          // Measure properties read false.
          acquisition_option_t* acquisitionOptionPtr = (acquisition_option_t*)Module1.calloc(1UL, 2896UL);
         options = acquisitionOptionPtr;
         ownsoptionsData = true;
      }

      public unsafe FTSAcquisitionSettings(int specIndex)
         : base()
      {
         // Casting to uint turns a negative index into a large value, so one comparison covers
         // both ends: -1 becomes 4294967295 and fails, while 0 to 7 pass.
         if ((uint)specIndex <= 7)
         {
            // Borrows the library's record, so writes through this object change that
            // spectrometer's options, and Dispose leaves the record alone.
            options = Module1.FTS_GetAcquisitionOptions((ushort)specIndex);
            ownsoptionsData = false;
            return;
         }
         throw new ArgumentException(string.Format("Invalid spectrometer index. This must be between zero and {0:D}.", 8), "index");
      }

      [HandleProcessCorruptedStateExceptions]
      protected void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
      {
         // Both branches end in FreeOptions; disposing only selects the path taken.
         if (disposing)
         {
            this.Cleanup();
            return;
         }
         this.FreeOptions();
      }

      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
         GC.KeepAlive(this);
      }

      private void Cleanup()
      {
         this.FreeOptions();
      }

      private unsafe void FreeOptions()
      {
         if (ownsoptionsData)
         {
            Module1.free((void*)options);
            // Clearing the field means a second Dispose hands null to free rather than the freed
            // address; the Measure properties dereference options and must not be used after an
            // owned instance is disposed.
            options = null;
         }
      }

      public unsafe acquisition_option_t* ViewData()
      {
         return options;
      }

      public unsafe bool MeasureTemperature
      {
         [return: MarshalAs(UnmanagedType.I1)]
         get
         {
             // Reads bit 0 of the mask directly, while the setter goes through
             // AirMeasurementFlags.MeasureTemperature. With a mask of 5 (binary 101) this getter
             // and MeasureHumidity return true and MeasurePressure returns false.
             return ((*(int*)this.options & 1) != 0);
         }
         [param: MarshalAs(UnmanagedType.I1)]
         set
         {
             this.SetAirMeasurementFlag(value, AirMeasurementFlags.MeasureTemperature);
         }
      }

      public unsafe bool MeasurePressure
      {
         [return: MarshalAs(UnmanagedType.I1)]
         get
         {
             return (((*(int*)this.options >> 1) & 1) != 0);
         }
         [param: MarshalAs(UnmanagedType.I1)]
         set
         {
             this.SetAirMeasurementFlag(value, AirMeasurementFlags.MeasurePressure);
         }
      }

      [return: MarshalAs(UnmanagedType.I1)]
      public unsafe bool IsMeasuringAirProperty(AirMeasurementFlags flag)
      {
         return (*(int*)options & (int)flag) != 0;
      }

      /// <summary>
      /// Sets or clears only the bits of flag and leaves the rest of the mask as it was, e.g.
      /// clearing a flag whose value is 4 from a mask of 5 leaves 1.
      /// </summary>
      public unsafe void SetAirMeasurementFlag([MarshalAs(UnmanagedType.I1)] bool add, AirMeasurementFlags flag)
      {
         if (add)
         {
            *(int*)options |= (int)flag;
         }
         else
         {
             *(int*)options &= ~(int)flag;
         }
      }

      public unsafe bool MeasureHumidity
      {
         [return: MarshalAs(UnmanagedType.I1)]
         get
         {
             return (((*(int*)this.options >> 2) & 1) != 0);
         }
         [param: MarshalAs(UnmanagedType.I1)]
         set
         {
             this.SetAirMeasurementFlag(value, AirMeasurementFlags.MeasureRelativeHumidity);
         }
      }
   }

   public sealed partial class FTSChannelAcquisitionSettings : IDisposable
   {
      /// <summary>
      /// Stored from the constructor, but options comes from the spectrometer index alone, so
      /// instances for different channels of one spectrometer share one record.
      /// </summary>
      private ushort m_channelIndex;
      private bool isDisposed;
      private unsafe acquisition_option_t* options;
      private bool ownsoptionsData;

      public unsafe FTSChannelAcquisitionSettings()
         : base()
      {
          acquisition_option_t* acquisitionOptionPtr = (acquisition_option_t*)Module1.calloc(1UL, 2896UL);
         options = acquisitionOptionPtr;
         ownsoptionsData = true;
      }

      public unsafe FTSChannelAcquisitionSettings(int specIndex, int channelIndex)
         : base()
      {
         // Both indexes go through the uint cast, so negative values fail along with values above
         // 7.
         if ((uint)specIndex <= 7 && (uint)channelIndex <= 7)
         {
            this.m_channelIndex = (ushort)channelIndex;
            options = Module1.FTS_GetAcquisitionOptions((ushort)specIndex);
            ownsoptionsData = false;
            return;
         }
         throw new ArgumentException(string.Format("Invalid spectrometer index. This must be between zero and {0:D}.", 8), "index");
      }

      [HandleProcessCorruptedStateExceptions]
      protected void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
      {
         if (disposing)
         {
            this.Cleanup();
            return;
         }
         this.FreeOptions();
      }

      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
         GC.KeepAlive(this);
      }

      private void Cleanup()
      {
         this.FreeOptions();
      }

      private unsafe void FreeOptions()
      {
         if (ownsoptionsData)
         {
            Module1.free((void*)options);
            options = null;
         }
      }

      public unsafe acquisition_option_t* ViewData()
      {
         return options;
      }
   }

   public partial class FTSDetectorSettings : SelteTia.IOSAChannelProperties, IDisposable
   {
      private bool isDisposed;
      private int instrumentIndex;
      private int channelIndex;
      /// <summary>
      /// Views a whole instrument record, not a per-channel one; channelIndex selects the channel,
      /// and instrumentIndex is -1 unless the record came from the library.
      /// </summary>
      private unsafe fts_instrument_t* instrumentData;
      private bool ownsDetectorData;
      
      public unsafe FTSDetectorSettings()
         : base()
      {
          // Owned, zeroed record with no library instrument or channel behind it, so both indexes
          // are -1.
          fts_instrument_t* fts_instrument_tPtr = (fts_instrument_t*)Module1.calloc(1UL, 20168UL);
         instrumentData = fts_instrument_tPtr;
         ownsDetectorData = true;
         this.instrumentIndex = -1;
         this.channelIndex = -1;
      }

      /// <summary>
      /// A channel of a standalone instrument record, which stays its owner's.
      /// </summary>
      internal unsafe FTSDetectorSettings(fts_instrument_t* instrumentData, int channelIndex)
         : base()
      {
         // ownsDetectorData is false, so disposing this channel never frees the shared record, and
         // the channel must not be used after its owner frees it.
         this.instrumentData = instrumentData;
         ownsDetectorData = false;
         this.instrumentIndex = -1;
         this.channelIndex = channelIndex;
      }

      public unsafe FTSDetectorSettings(int specIndex, int channelIndex)
         : base()
      {
         // Checks the spectrometer range 0 to 7 first, then the channel range 0 to 5, so a bad
         // spectrometer index is reported even when the channel is also bad.
         if ((uint)specIndex <= 7U)
         {
            if ((uint)channelIndex <= 5)
            {
                instrumentData = Module1.FTS_GetInstrumentData((ushort)specIndex);
               ownsDetectorData = false;
               instrumentIndex = specIndex;
               this.channelIndex = channelIndex;
               return;
            }
            throw new ArgumentException(string.Format("Invalid channel index. This must be between zero and {0:D}.", 6), "index");
         }
         throw new ArgumentException(string.Format("Invalid spectrometer index. This must be between zero and {0:D}.", 8), "index");
      }

      [HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
      {
         if (disposing)
         {
            this.Cleanup();
            return;
         }
         this.FreeInstrumentData();
      }

      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
         GC.KeepAlive(this);
      }

      private void Cleanup()
      {
         this.FreeInstrumentData();
      }

      private unsafe void FreeInstrumentData()
      {
         if (ownsDetectorData)
         {
             Module1.free((void*)instrumentData);
            instrumentData = null;
         }
      }

      public unsafe fts_instrument_t* ViewData()
      {
         return instrumentData;
      }

      public virtual unsafe string GetSerial()
      {
         // Reads the NUL-terminated string at the start of the record; after an owned instance is
         // disposed the pointer is null and must not be read.
         return new string((sbyte*) instrumentData);
      }

      public virtual string GetDetectorIdentifier()
      {
         throw new NotImplementedException("Not implemented.");
      }
   }

   public partial class FTSFunc : IDisposable
   {
      /// <summary>
      /// Public native pointer; other wrappers such as FunctionFit.AddFunctions read it directly.
      /// </summary>
      public unsafe FTSFUNC* data;

      private bool m_isDisposed;

      public unsafe FTSFunc(FTSFUNC* contents)
         : base()
      {
         this.data = contents;
         this.m_isDisposed = false;
      }

      [HandleProcessCorruptedStateExceptions]       
      protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
      {
         if (disposing)
         {
            this.Cleanup();
            return;
         }
         this.FreeFunction();
      }
      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
         GC.KeepAlive(this);
      }

      private void Cleanup()
      {
         // m_isDisposed makes repeated Dispose calls free the function only once; the disposing ==
         // false path calls FreeFunction without this flag.
         if (!this.m_isDisposed)
         {
            this.FreeFunction();
            this.m_isDisposed = true;
         }
      }
   }

   public partial class FTSInstrumentSettings : IOSAProperties, IDisposable
   {
      /// <summary>
      /// The six channel wrappers, exposed through ChannelProperties.
      /// </summary>
      private FTSDetectorSettings[] detectorSettings;
      private int instrumentIndex;
      private unsafe fts_instrument_t* instrumentData;
      private bool isDisposed;
      private bool ownsInstrumentData;
      
      public virtual IOSAChannelProperties[] ChannelProperties
      {
         get
         {
            return this.detectorSettings;
         }
      }

      public unsafe FTSInstrumentSettings()
         : base()
      {
          // Owned, zeroed record of the same size as in FTSDetectorSettings; its six channels
          // view the same record.
          fts_instrument_t* fts_instrument_tPtr = (fts_instrument_t*)Module1.calloc(1UL, 20168UL);
         instrumentData = fts_instrument_tPtr;
         ownsInstrumentData = true;
         this.instrumentIndex = -1;
         this.detectorSettings = new FTSDetectorSettings[6];
         for (int channel = 0; channel < 6; channel++)
         {
            this.detectorSettings[channel] = new FTSDetectorSettings(fts_instrument_tPtr, channel);
         }
      }

      public unsafe FTSInstrumentSettings(int specIndex)
         : base()
      {
         if ((uint)specIndex <= 7)
         {
             // Each channel wrapper fetches the library record for itself, and the instrument's
             // own pointer is fetched afterwards; none of them owns it, so Dispose frees nothing
             // for this instance.
             this.detectorSettings = new FTSDetectorSettings[6];
            ushort channelIndex = 0;
            do
            {
                this.detectorSettings[channelIndex] = new FTSDetectorSettings(specIndex, (int)channelIndex);
                channelIndex = (ushort)(channelIndex + 1U);
            }
            while (channelIndex < 6);
             instrumentData = Module1.FTS_GetInstrumentData((ushort)specIndex);
            ownsInstrumentData = false;
             instrumentIndex = specIndex;
             return;
         }
         throw new ArgumentException(string.Format("Invalid spectrometer index. This must be between zero and {0:D}.", 8), "specIndex");
      }

      [HandleProcessCorruptedStateExceptions]
      protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
      {
         if (disposing)
         {
            this.Cleanup();
            return;
         }
         this.FreeInstrumentData();
      }

      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
         GC.KeepAlive(this);
      }

      private void Cleanup()
      {
         this.FreeInstrumentData();
      }

      private unsafe void FreeInstrumentData()
      {
         // Only the record from the parameterless constructor is freed; its channel wrappers keep
         // the same address and must not be used afterwards.
         if (ownsInstrumentData)
         {
            Module1.free((void*)instrumentData);
            instrumentData = null;
         }
      }

      public unsafe fts_instrument_t* ViewData()
      {
         return instrumentData;
      }

      public virtual unsafe string GetSerial()
      {
         return new string((sbyte*)instrumentData);
      }
   }

   public partial class FunctionFit : SelteTia.IFunctionFit
   {
      /// <summary>
      /// Wraps the native Gaussian in a new FTSFunc; the returned object is IDisposable and is not
      /// disposed here.
      /// </summary>
      public virtual unsafe SelteTia.FTSFunc CreateGaussianFunction(double Amplitude, double Mean, double Sigma, double Baseline)
      {
          SelteTia.FTSFunc result = new FTSFunc(Module1.FTS_CreateGaussian(Amplitude, Mean, Sigma, Baseline));
         GC.KeepAlive(this);
         return result;
      }

      public virtual unsafe SelteTia.FTSFunc CreateLorentzianFunction(double Amplitude, double Mean, double Width, double Baseline)
      {
          SelteTia.FTSFunc result = new FTSFunc(Module1.FTS_CreateLorentzian(Amplitude, Mean, Width, Baseline));
         GC.KeepAlive(this);
         return result;
      }

      public virtual unsafe SelteTia.FTSFunc AddFunctions(SelteTia.FTSFunc term1, SelteTia.FTSFunc term2)
      {
          // Passes the raw data pointers of both terms, so a null term throws
          // NullReferenceException before the native call; neither term is disposed here.
          SelteTia.FTSFunc result = new FTSFunc(Module1.FTS_AddFunctions(term1.data, term2.data));
         GC.KeepAlive(this);
         return result;
      }
   }
}
