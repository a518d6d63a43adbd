/*
 * Presents another trace as a trend line by holding it in m_data and passing nearly every
 * ITraceData member straight through to it: data access, units, name, comment, time stamp, type
 * checks and saving. Only TypeDescription answers on its own. The copy constructor gives the copy
 * its own clone of the inner trace. GetData, GetFunction and GetDisplayedFunction expose the
 * wrapped trace and, when it is a TraceDataFunction, the function behind it.
 */
using System;
using SelteTia;
using DortaTo;

namespace RalleLin.Data
{
    /// <summary>
    /// This class is a TraceData that contains another TraceData object. 
    /// It can have its own data but in addition it stores a pointer to another TraceData.
    /// </summary>
    public class TraceDataTrendLine : TraceData
    {
        /// <summary>
        /// The wrapped trace. Every forwarded member reads or writes this object, not state kept in
        /// the base TraceData, so it must be non-null before any of them is called.
        /// </summary>
        private ITraceData m_data;

        /// <summary>
        /// Stores the given trace by reference without copying it. Edits made through this wrapper,
        /// such as setting Name or converting units, are therefore seen by every other holder of
        /// that trace, and the reverse is also true. A null argument is not rejected here; it only
        /// fails at the first forwarded call.
        /// </summary>
        public TraceDataTrendLine(TraceData data)
        {
            m_data = data;
        }

        public TraceDataTrendLine(TraceDataTrendLine other)
            : base(other)
        {
            // Unlike the other constructor, this one stores the result of the inner trace's Clone
            // instead of sharing the reference. Clone below depends on this, so a cloned trend
            // line does not write into the source's inner trace.
            m_data = other.m_data.Clone();
        }

        #region ITraceData Implementation
        #region GeneralInformation
        /// <summary>
        /// Empties the wrapped trace itself, so anyone else holding it also sees it emptied.
        /// </summary>
        public override void Clear()
        {
            m_data.Clear();
        }

        public override string TypeDescription
        {
            // A fixed label, not taken from the wrapped trace.
            get { return "Trend Line"; }
        }

        /// <summary>
        /// Frees the wrapped trace, not just this wrapper's reference to it.
        /// </summary>
        public override void Free()
        {
            m_data.Free();
        }

        public override bool IsEmpty()
        {
            return m_data.IsEmpty();
        }

        public override ITraceData Clone()
        {
            return new TraceDataTrendLine(this);
        }

        public override DateTime TimeStamp
        {
            get { return m_data.TimeStamp; }
            set { m_data.TimeStamp = value; }
        }

        /// <summary>
        /// Type queries report the kind of the wrapped trace. A trend line over a spectrum
        /// therefore answers true here.
        /// </summary>
        public override bool IsSpectrum()
        {
            return m_data.IsSpectrum();
        }

        public override bool IsInterferogram()
        {
            return m_data.IsInterferogram();
        }

        public override bool IsRawInterferogram()
        {
            return m_data.IsRawInterferogram();
        }

        public override bool IsRawSpectrum()
        {
            return m_data.IsRawSpectrum();
        }

        public override bool IsOscilloscopeSampling()
        {
            return m_data.IsOscilloscopeSampling();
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
        #endregion
        #region UnitsAndScaling
        public override Unit GetXAxisUnit()
        {
            return m_data.GetXAxisUnit();
        }

        public override Unit GetYAxisUnit()
        {
            return m_data.GetYAxisUnit();
        }
        #endregion
        #region AccessToData
        public override double GetValueAtX(double xAxisValue)
        {
            return m_data.GetValueAtX(xAxisValue);
        }

        public override double GetValueAtIndex(double index)
        {
            return m_data.GetValueAtIndex(index);
        }

        public override double GetXAtIndex(double index)
        {
            return m_data.GetXAtIndex(index);
        }

        public override double GetIndexAtX(double xAxisValue)
        {
            return m_data.GetIndexAtX(xAxisValue);
        }

        /// <summary>
        /// Converts the wrapped trace's data in place, so the new unit applies to every holder of
        /// that trace.
        /// </summary>
        public override void ConvertXAxisDataTo(Unit newUnit)
        {
            m_data.ConvertXAxisDataTo(newUnit);
        }

        public override void ConvertYAxisDataTo(Unit newUnit)
        {
            m_data.ConvertYAxisDataTo(newUnit);
        }

        public override void ReinterpretXAxisUnit(Unit newUnit)
        {
            m_data.ReinterpretXAxisUnit(newUnit);
        }

        public override void ReinterpretYAxisUnit(Unit newUnit)
        {
            m_data.ReinterpretYAxisUnit(newUnit);
        }
       
        public override ISpectrum GetSpectrum()
        {
            return m_data.GetSpectrum();
        }

        public override ISpectrum GetDisplayedSpectrum()
        {
            return m_data.GetDisplayedSpectrum();
        }

        public override double XMin
        {
            get { return m_data.XMin; }
        }

        public override double XMax
        {
            get { return m_data.XMax; }
        }
        #endregion
        #region SaveDataToFile
        /// <summary>
        /// Writes the wrapped trace's content. The file is produced by the inner trace's own saving
        /// logic.
        /// </summary>
        public override void SaveToFile(string fileName, SpectrumFileFormat format)
        {
            m_data.SaveToFile(fileName, format);
        }

        public override void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format, AsynchronousFileIOData asynchMetaData)
        {
            m_data.SaveToFileAsynchronously(fileName, format, asynchMetaData);
        } 
        #endregion
        #endregion

        #region TrendLineSpecific
        /// <summary>
        ///  Returns the trace data that is behind this math function (input of the math function)
        /// </summary>
        /// <returns>data trace that is behind this math function (input of the math function)</returns>
        public ITraceData GetData()
        {
            // Returns the shared inner reference, not a copy.
            return m_data;
        }

        /// <summary>
        /// Returns the mathematical function that may be behind this trend line.
        /// If the trend line is not linked to a function then null is return.
        /// </summary>
        /// <returns>the mathematical function that may be behind this trend line.</returns>
        public MathFunction GetFunction()
        {
            // Only a TraceDataFunction carries a function. For any other wrapped trace, this
            // returns null.
            TraceDataFunction f = m_data as TraceDataFunction;
            if (f != null)
            {
                return f.GetFunction();
            }
            return null;
        }

        public MathFunction GetDisplayedFunction()
        {
            // Same test as GetFunction, but it asks for the displayed function. It returns null in
            // the same cases.
            TraceDataFunction f = m_data as TraceDataFunction;
            if (f != null)
            {
                return f.GetDisplayedFunction();
            }
            return null;
        }
        #endregion
    }
}
