using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using LinePlot;

namespace DataPlot
{
    #region Movable Marker Containers

    /// <summary>
    /// Base class for the marker containers
    /// </summary>
    public abstract class MovableMarkerCollection : IMarkerCollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// Derived classes must fill m_marker. Every counting method dereferences it.
        /// </summary>
        public MovableMarkerCollection()
        {
        }

        protected MovableMarker[] m_marker;

        /// <summary>
        /// Get a marker specified by the passed index
        /// <seealso cref="IMarkerCollection.GetMarker"/>
        /// </summary>
        /// <param name="idx">the index of the marker.</param>
        /// <returns>the marker with the specified index</returns>
        public abstract IMarker GetMarker(int idx);

        /// <summary>
        /// Get an array of enabled markers.
        /// <seealso cref="IMarkerCollection.GetEnabledMarkers"/>
        /// </summary>
        /// <returns>an array of all enabled markers</returns>
        public abstract IMarker[] GetEnabledMarkers();

        /// <summary>
        /// Create an enumerator of the Markers for use in one of the .Net
        /// constructs like "foreach". This is a recommended way to iterate
        /// over all Markers.
        /// <seealso cref="IMarkerCollection.GetEnumerator"/>
        /// </summary>
        /// <returns>an enumerator</returns>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return new MovableMarkerEnumerator(this);
        }

        /// <summary>
        /// Check if any marker is enabled.
        /// <seealso cref="IMarkerCollection.IsAnyEnabled"/>
        /// </summary>
        /// <returns>
        /// true if any marker is enabled, false if none is enabled
        /// </returns>
        public virtual bool IsAnyEnabled()
        {
            return NumberOfEnabledMarkers() > 0;
        }

        /// <summary>
        /// Check if all markers are enabled.
        /// <seealso cref="IMarkerCollection.AreAllEnabled"/>
        /// </summary>
        /// <returns>
        /// true if all markers are enabled
        /// false if any marker is disabled
        /// </returns>
        public virtual bool AreAllEnabled()
        {
            // An empty collection counts as all enabled, because zero enabled markers equals a
            // length of zero.
            int maxCnt = m_marker.Length;
            return (this.NumberOfEnabledMarkers() == maxCnt);
        }

        /// <summary>
        /// <seealso cref="IMarkerCollection.NumberOfEnabledMarkers"/>
        /// </summary>
        /// <returns>
        /// the number of markers, which are enabled
        /// </returns>
        public virtual uint NumberOfEnabledMarkers()
        {
            uint cnt = 0;
            foreach (MovableMarker aMarker in m_marker)
            {
                if (aMarker.IsEnabled) ++cnt;
            }
            return cnt;
        }

        /// <summary>
        /// <seealso cref="IMarkerCollection.Count()"/>
        /// </summary>
        /// <returns>
        /// the number of markers
        /// </returns>
        public virtual int Count()
        {
            return m_marker.Length;
        }

        /// <summary>
        /// Bounds-checked on both ends. A negative index or an index &gt;= Count throws
        /// IndexOutOfRangeException.
        /// </summary>
        public MovableMarker GetElementAt(int idx)
        {
            if (idx >= 0 && idx < Count())
            {
                return m_marker[idx];
            }
            else
            {
                throw new System.IndexOutOfRangeException(String.Format(
                    "Attempted to get marker {0:D} out of a collection of {1:D} markers.", idx, Count()));
            }
        }
    }

    /// <summary>
    /// This class is a container of LineMarkers<br/>
    /// It is based on <b>MovableMarkerCollection</b>.
    /// </summary>
    public class LineMarkerCollection : MovableMarkerCollection
    {
        public GeneralDataPlot parent;

        /// <summary>
        /// </summary>
        public LineMarkerCollection(LineMarkerCollection other)
        {
            // The copies are new wrappers, but each one shares the underlying vertical bar with
            // the source marker.
            m_marker = new LineMarker[other.Count()];
            // allocate copies of markers
            for (int idx = 0; idx < other.Count(); idx++)
            {
                m_marker[idx] = new LineMarker(other.op_Subscript(idx));
            }
            GC.KeepAlive(this);

        }

        /// <summary>
        /// Construct a new line marker collection from components of
        /// the plot display
        /// </summary>
        /// <param name="plot">the plot whose vertical bars are wrapped</param>
        public LineMarkerCollection(LinePlot.GeneralLinePlot plot)
        {
            // One wrapper per vertical bar of the plot, in the same order. An element that is not
            // a VerticalBar is wrapped as null.
            int cnt = plot.VerticalBars.Count();
            m_marker = new LineMarker[cnt];
            for (int idx = 0; idx < cnt; idx++)
            {
                m_marker[idx] = new LineMarker(plot.VerticalBars[idx] as LinePlot.VerticalBar);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets or sets all (Movable) markers at once.
        /// </summary>
        public LineMarkerSetup Setup
        {
            get
            {
                LineMarkerSetup setup = new LineMarkerSetup(m_marker.Length);
                int idx = 0;
                foreach (LineMarker aMarker in m_marker)
                {
                    setup.values[idx] = aMarker.Setup;
                    ++idx;
                }
                GC.KeepAlive(this);
                return setup;
            }
            set
            {
                // Assigning null disables every marker and leaves their bars in place.
                if (null == value)
                {
                    foreach (LineMarker m in m_marker)
                    {
                        m.Disable();
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    // Values are applied by index. A setup with more values than markers throws
                    // IndexOutOfRangeException, and markers beyond the setup's length keep their
                    // state.
                    int idx = 0;
                    LineMarkerValue[] vals = value.values;
                    foreach (LineMarkerValue val in vals)
                    {
                        ((LineMarker)m_marker[idx]).Setup = val;
                        ++idx;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Get a LineMarker specified by the passed index
        /// <seealso cref="IMarkerCollection.GetMarker"/>
        /// </summary>
        /// <param name="idx">the index of the marker.</param>
        /// <returns>the marker with the specified index</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual LineMarker op_Subscript(int idx)
        {
            // Only the upper bound is checked here. A negative index falls through to the array
            // access and throws there.
            MovableMarker[] markers = this.m_marker;
            int count = markers.Length;
            if (idx < count)
            {
                return (LineMarker)markers[idx];
            }
            else
            {
                throw new System.IndexOutOfRangeException(String.Format(
                    "Tried to retrieve LineMarker index {0:D} out of {1:D}, index out of bounds!"
                    , idx, count));
            }
        }

        public LineMarker this[int idx] => op_Subscript(idx);

        #region Marker and methods, which operate on LineMarker collections

        /// <summary>
        /// Get a marker specified by the passed index
        /// <seealso cref="IMarkerCollection.GetMarker"/>
        /// </summary>
        /// <param name="idx">the index of the marker.</param>
        /// <returns>the marker with the specified index</returns>
        public override IMarker GetMarker(int idx)
        {
            return op_Subscript(idx);
        }

        /// <summary>
        /// Get an array of enabled markers.
        /// <seealso cref="IMarkerCollection.GetEnabledMarkers"/>
        /// </summary>
        /// <returns>an array of all enabled markers</returns>
        public override IMarker[] GetEnabledMarkers()
        {
            // Returns null, not an empty array, when no marker is enabled. Callers must check for
            // null.
            if (!IsAnyEnabled()) return null;
            int i;
            LineMarker[] result = new LineMarker[this.NumberOfEnabledMarkers()];
            int resultIdx = 0;
            i = 0;
            foreach (MovableMarker m in m_marker)
            {
                if (m.IsEnabled)
                {
                    result[resultIdx] = (LineMarker)m_marker[i];
                    ++resultIdx;
                }
                ++i;
            }
            return result;
        }

        /// <summary>
        /// Use this method to set a Marker specified by the idx parameter.
        /// <seealso cref="LineMarker.EnableAt"/>
        /// </summary>
        /// <param name="idx">the index of the Marker</param>
        /// <param name="position">the position to set the Marker to</param>
        public void EnableMarker(int idx, double position)
        {
            op_Subscript(idx).EnableAt(position);
            parent.OnVerticalBarChanged((uint)idx);
        }

        /// <summary>
        /// Use this function to disable a LineMarker specified by the idx
        /// parameter
        /// <seealso cref="LineMarker.Disable"/>
        /// </summary>
        /// <param name="idx">the index of the Marker</param> 
        public void DisableMarker(int idx)
        {
            op_Subscript(idx).Disable();
            parent.OnVerticalBarChanged((uint)idx);
        }

        #endregion
    }
    #endregion
}
