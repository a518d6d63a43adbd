/*
 * Keeps level markers in the inherited m_marker array, filled either by copying each marker of
 * another collection or by wrapping each horizontal bar of a line plot. Setup reads or writes
 * every marker's setup as one object, matched by index. EnableMarker and DisableMarker change one
 * marker and then report its index to the parent plot through OnHorizontalBarChanged, so parent
 * must be assigned before either is called.
 */
using System;
using RalleLin;

namespace DataPlot
{
    public class LevelMarkerCollection : MovableMarkerCollection
    {
        public GeneralDataPlot parent;

        public LevelMarkerCollection(LevelMarkerCollection other)
        {
            // Each slot gets a new LevelMarker built from the matching source marker.
            m_marker = new LevelMarker[other.Count()];

            for (int i = 0; i < other.Count(); ++i)
            {
                m_marker[i] = new LevelMarker(other.op_Subscript(i));
            }
        }

        public LevelMarkerCollection(LinePlot.GeneralLinePlot plot)
        {
            int n = plot.HorizontalBars.Count();
            m_marker = new LevelMarker[n];
            for (int i = 0; i < n; ++i)
            {
                m_marker[i] = new LevelMarker(plot.HorizontalBars.op_Subscript(i) as LinePlot.HorizontalBar);
            }
        }

        public LevelMarkerSetup Setup
        {
            get
            {
                LevelMarkerSetup ret = new LevelMarkerSetup(m_marker.Length);

                int i = 0;
                foreach (var markerBase in m_marker)
                {
                    var marker = markerBase as LevelMarker;
                    ret.values[i] = marker.Setup;
                    ++i;
                }

                return ret;
            }

            set
            {
                // Set all markers inactive
                if (value == null)
                {
                    foreach (var marker in m_marker)
                    {
                        (marker as LevelMarker).Disable();
                    }
                    return;
                }

                // Set only those markers we are transferring the state for
                int i = 0;
                // Values are applied by position from index 0; markers past the end of
                // value.values keep their setup, and more values than markers throws
                // IndexOutOfRangeException.
                foreach (var val in value.values)
                {
                    (m_marker[i] as LevelMarker).Setup = val;
                    ++i;
                }
            }
        }

        public LevelMarker op_Subscript(int idx)
        {
            var marker = this.m_marker;
            int len = marker.Length;
            // Casting to uint folds the negative check into one comparison: idx -1 becomes
            // 4294967295, which is never below len, so it throws.
            if ((uint)idx < (uint)len)
            {
                return (LevelMarker)marker[idx];
            }
            throw new IndexOutOfRangeException(string.Format("Tried to retrieve LevelMarker index {0:D} out of {1:D}, index out of bounds!", idx, len));
        }

        public LevelMarker this[int idx] => op_Subscript(idx);

        public override RalleLin.IMarker GetMarker(int idx)
        {
            return op_Subscript(idx);
        }

        public override IMarker[] GetEnabledMarkers()
        {
            // No enabled markers yields null, not an empty array.
            if (!IsAnyEnabled())
            {
                return null;
            }

            // Enabled markers are packed in index order; with markers 0 and 2 of three enabled,
            // ret is [m0, m2].
            LevelMarker[] ret = new LevelMarker[NumberOfEnabledMarkers()];
            int j = 0;
            for (int i = 0; i < m_marker.Length; ++i)
            {
                if (m_marker[i].IsEnabled)
                {
                    ret[j] = (m_marker[i] as LevelMarker);
                    ++j;
                }
            }

            return ret;
        }


        public void EnableMarker(int idx, double position, double position2)
        {
            op_Subscript(idx).EnableAt(position, position2);
            parent.OnHorizontalBarChanged((uint)idx);
        }

        public void DisableMarker(int idx)
        {
            op_Subscript(idx).Disable();
            parent.OnHorizontalBarChanged((uint)idx);
        }

    }
}
