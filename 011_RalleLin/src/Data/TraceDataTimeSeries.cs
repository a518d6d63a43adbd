/*
 * Presents an ITimeSeries through the trace interface. Name, comment, y unit, length and values
 * are delegated to the series. The x axis is fixed to seconds, and its range runs from the time
 * offset of the first sample to that of the last. Index and x lookups are not supported and report
 * 0. Y conversion and x reinterpretation leave the data as it is. X conversion accepts only the
 * current unit.
 */
using System;
using RalleLin.FileIO;
using SelteTia;
using RalleLin.LongTermTracking;

namespace RalleLin.Data
{
    public class TraceDataTimeSeries : TraceData
    {
        public TraceDataTimeSeries(ITimeSeries data)
        {
            m_data = data;
        }

        public TraceDataTimeSeries(TraceDataTimeSeries other)
            : base(other)
        {
            // The series reference is shared rather than copied, so the clone and the original
            // read from and clear the same ITimeSeries.
            m_data = other.m_data;
        }

        public override void Clear()
        {
            m_data.Clear();
        }

        public override string TypeDescription
        {
            get 
            {
                return "TimeSeries";
            }
        }
        /// <summary>
        /// Free and Clear both empty the series, which also empties any clone that shares it.
        /// </summary>
        public override void Free()
        {
            m_data.Clear();
        }

        public override bool IsEmpty()
        {
            return (0 == m_data.Length);
        }

        public override ITraceData Clone()
        {
            return new TraceDataTimeSeries(this);
        }

        public override bool IsSpectrum()
        {
              return false;
        }
        
        public override bool IsRawSpectrum()
        {
            return false;
        }
        
        public override bool IsInterferogram()
        {
            return false;
        }
        
        public override bool IsRawInterferogram()
        {
            return false;
        }

        public override string Name
        {
            get
            {
                return m_data.Name;
            }
            set
            {
                m_data.Name = value;
            }
        }

        public override string Comment
        {
            get
            {
                return m_data.Comment;
            }
            set
            {
                m_data.Comment = value;
            }
        }

        public override Unit GetXAxisUnit()
        {
            // A new Second instance is created on each call.
            return new Second();
        }
        
        public override Unit GetYAxisUnit()
        {
            return m_data.Unit;
        }
        
        public override DateTime TimeStamp
        {
            get 
            {
                // Uses the timestamp of the first sample; assignments are ignored.
                return m_data.TimeStamp(0);
            }
            set
            { // ignored
            }
        }
        
        /// <summary>
        /// Point lookups are not supported for this trace, and all four lookups return 0.
        /// </summary>
        public override double GetValueAtX(double xAxisValue)
        {
            return 0.0;
        }
    
        public override double GetValueAtIndex(double index)
        {
            return 0.0;
        }
        
        public override double GetXAtIndex(double index)
        {
            return 0.0;
        }
    
        public override double GetIndexAtX(double xAxisValue)
        {
            return 0.0;
        }
        
        public override void ConvertXAxisDataTo(Unit newUnit)
        {
            // Any unit that does not compare equal to the current one makes the conversion throw
            // InvalidOperationException.
            if (GetXAxisUnit() == newUnit)
            {
                return;
            }
            throw new InvalidOperationException("Cannot convert a time series data to any other unit than seconds.");
        }
        
        /// <summary>
        /// Y conversion, like x reinterpretation below, leaves both the data and the unit
        /// unchanged.
        /// </summary>
        public override void ConvertYAxisDataTo(Unit newUnit)
        {
        }
        
        public override void ReinterpretXAxisUnit(Unit newUnit)
        {
        }
        
        public override void ReinterpretYAxisUnit(Unit newUnit)
        {
            // The unit is rebuilt from its integer code, so the series holds a unit created from
            // newUnit rather than the instance that was passed in.
            m_data.Unit = Unit.Create((int)newUnit);
        }
        
        public override ISpectrum GetSpectrum()
        {
            throw new NotImplementedException();
        }
        
        public override ISpectrum GetDisplayedSpectrum()
        {
            throw new NotImplementedException();
        }
        
        public override double XMin
        {
            // The range spans the time offsets of the first and last samples.
            get { return m_data.TimeOffset(0); }
        }
        
        public override double XMax
        {
            get { return m_data.TimeOffset(m_data.Length - 1); }
        }
    
        public override void SaveToFile(string fileName, SpectrumFileFormat format)
        {
        }
        
        public override void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format, AsynchronousFileIOData asynchMetaData)
        {
        }

        public uint Length
        {
            get
            {
                return m_data.Length;
            }
        }

        public double Value(int index)
        {
            // The index is passed on to the series as an unsigned value.
            return m_data.Value((uint)index);
        }

        private ITimeSeries m_data;
    }
}
