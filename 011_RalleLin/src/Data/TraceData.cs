/*
 * Provides the shared base for every kind of trace: it keeps the file name and the last real-time
 * update option, and leaves data storage, units, sampling and file output to derived classes.
 * Several members work by calling the abstract ones. The Raman excitation wavelength is read from
 * and written to whatever GetSpectrum returns. The axis range is built from XMin, XMax and
 * GetXAxisUnit. The scaling-based unit conversions pick a target y unit and then hand it to the
 * abstract ConvertYAxisDataTo(Unit). File-write progress goes out through a protected helper.
 */
using System;
using RalleLin.FileIO;
using SelteTia;
using RalleLin.LongTermTracking;

namespace RalleLin.Data
{
    public abstract class TraceData : ITraceData, IDataWithUnitInfo
    {
        protected TraceData() 
        {
            // Starting with an empty name means FileName returns string.Empty rather than null for
            // a trace that was never loaded or saved, while LastRealTimeUpdateOption stays null
            // until assigned.
            thisFileName = string.Empty;
        }
        protected TraceData(TraceData other)
        {
            if (null == other)
            {
                throw new ArgumentNullException("other", "Null TraceData object passed to copy constructor of TraceData.");
            }
            // Only the file name and the real-time update option are carried over at this level;
            // each derived copy constructor copies its own data.
            thisFileName = other.thisFileName;
            LastRealTimeUpdateString = other.LastRealTimeUpdateString;
        }

        public abstract void Clear();
        
        /// <summary>
        /// Derived types that do not override this report themselves as an emission spectrum.
        /// </summary>
        public virtual SpectrumType Type { get { return SpectrumType.EmissionSpectrum; } }
        
        public string LastRealTimeUpdateOption
        {
            get { return LastRealTimeUpdateString; }
            set { LastRealTimeUpdateString = value; }
        }

        private string LastRealTimeUpdateString;

        public string ShownLabel { get; set; }

        public double ExcitationWavelengthRaman
        {
            get
            {
                // Both accessors go through GetSpectrum, so the value lives on whatever spectrum
                // the derived class returns; with no spectrum, reading gives 0 and writing does
                // nothing.
                ISpectrum spectrum = GetSpectrum();
                double retVal = 0;
                if (null != spectrum)
                {
                    retVal = spectrum.ExcitationWavelengthRaman;
                }
                
                return retVal;
            }
            set
            {
                ISpectrum spectrum = GetSpectrum();
                if (null != spectrum)
                {
					// Negative values are clamped, so setting -5 stores 0 while 532 is stored
					// unchanged.
					spectrum.ExcitationWavelengthRaman = (value < 0 ? 0 : value);
                }
            }
        }

        public abstract void Free();
        
        /// <summary>
        /// All of the Is* checks default to false, and a derived type overrides the one that
        /// matches its data.
        /// </summary>
        public virtual bool IsSpectrum()
        {
            return false;
        }
        
        public virtual bool IsInterferogram()
        {
            return false;
        }
        
        public virtual bool IsRawInterferogram()
        {
            return false;
        }
        
        public virtual bool IsOscilloscopeSampling()
        {
            return false;
        }

        public virtual bool IsRawSpectrum()
        {
            return false;
        }

        public abstract bool IsEmpty();
        
        public abstract ITraceData Clone();
        
        public abstract string TypeDescription
        {
	        get;
        }
        
        public virtual string FileName
        {
            get
            {
                return thisFileName;
            }
            set
            {
                // Null and empty are both normalised to string.Empty, so together with the
                // constructors this keeps the stored name non-null.
                if (String.IsNullOrEmpty(value))
                {
                    thisFileName = string.Empty;
                    return;
                }
                thisFileName = value;
            }
        }
        
        public abstract string Name
        {
	        get;
            set;
        }
        
        public abstract string Comment
        {
	        get;
            set;
        }
        
        public abstract DateTime TimeStamp
        {
	        get;
            set;
        }

        public XAxisRange GetXAxisRange()
        {
            // XMin, XMax and the unit are read at call time, so after a unit conversion the range
            // reflects the converted axis of the derived class.
            return new XAxisRange(XMin, XMax, GetXAxisUnit()); 
        }

        public abstract double XMin
	    {
		    get;
	    }

        public abstract double XMax
	    {
		    get;
	    }
        
        #region units
        public Unit xAxisUnit
        {
            get
            {
                return GetXAxisUnit();
            }
            set
            {
                // use reinterpretXaxisUnits
                throw new NotImplementedException("Setting the x-axis unit directly on a trace is not yet implemented");
            }
        }

        public Unit yAxisUnit
        {
            get
            {
                return GetYAxisUnit();
            }
            set
            {
                // use reinterpretYaxisUnits
                throw new NotImplementedException("Setting the y-axis unit directly on a trace is not yet implemented");
            }
        }

        public abstract Unit GetXAxisUnit();
        
        public abstract Unit GetYAxisUnit();
        
        public abstract double GetValueAtX(double xAxisValue);
        
	    public abstract double GetValueAtIndex(double index);
        
	    public abstract double GetXAtIndex(double index);
        
	    public abstract double GetIndexAtX(double xAxisValue);

	    public abstract void ConvertXAxisDataTo(Unit newUnit);
        
	    public abstract void ConvertYAxisDataTo(Unit newUnit);
        
        public virtual void ConvertYAxisDataTo(AxisScaling scaling, AxisPowerMode powerMode)
        {
            // The current y unit is mapped to its equivalent under the requested scaling and power
            // mode, and the unit-based overload does the actual conversion.
            Unit newUnit = UnitConversions.GetEquivalentUnit(GetYAxisUnit(), scaling, powerMode);
            ConvertYAxisDataTo(newUnit);
        }

        public virtual void ConvertUnits(Unit xAxisUnit, AxisScaling yAxisScaling, AxisPowerMode yAxisPowerMode)
        {
            // The y target is derived from the y unit as it stands on entry, before the x
            // conversion runs; x is then converted first and y second.
            Unit yAxisUnit = UnitConversions.GetEquivalentUnit(GetYAxisUnit(), yAxisScaling, yAxisPowerMode);
            ConvertXAxisDataTo(xAxisUnit);
            ConvertYAxisDataTo(yAxisUnit);
        }
        
	    public abstract void ReinterpretXAxisUnit(Unit newUnit);
        
	    public abstract void ReinterpretYAxisUnit(Unit newUnit);
        #endregion
        #region get_spectrum
	    public abstract ISpectrum GetSpectrum();
	
        public abstract ISpectrum GetDisplayedSpectrum();
        #endregion

        #region err
        /// <summary>
        /// Does nothing by default; derived types that keep separate displayed data can override it
        /// to refresh that data.
        /// </summary>
        public virtual void UpdateDisplayedData()
        {
            // default implementation: ignore
        }
        #endregion
        #region file_io
        public abstract void SaveToFile(string fileName, SpectrumFileFormat format);
        public abstract void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format, AsynchronousFileIOData asynchMetaData);
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event EventHandler<FileIOProgressEventArgs> FileWriteProgress = delegate { };
        public event EventHandler<FileIOProgressEventArgs> FileReadProgress = delegate { };
        /// <summary>
        /// Derived classes raise write progress through this method, because an event can only be
        /// invoked from the class that declares it.
        /// </summary>
        protected void FireFileWriteProgress(object sender, FileIOProgressEventArgs e)
        {
            FileWriteProgress(sender, e);
        }
        #endregion

        private string thisFileName;       
    }
}
