/*
 * Walks a MovableMarkerCollection with a short index that starts at -1, so the first MoveNext
 * moves to element 0 and Current reads it through GetElementAt.
 */
using System;
using System.Collections;

namespace DataPlot
{
    public class MovableMarkerEnumerator : IEnumerator
    {

        private MovableMarkerCollection m_markers;
        private short m_curIdx;

        private void Invalidate()
        {
            m_curIdx = -1;
        }

        public MovableMarkerEnumerator(MovableMarkerCollection t)
        {
            m_markers = t;
            m_curIdx = -1;
        }

        public virtual object Current
        {
            get
            {
                short idx;
                idx = m_curIdx;
                // An index at or past Count gives null.
                if (idx >= m_markers.Count())
                {
                    return null;
                }
                return m_markers.GetElementAt(idx);
            }
        }

        public virtual bool MoveNext()
        {
            m_curIdx += 1;
            // Stops when the index reaches Count; with two markers, calls return true, true,
            // false.
            if (m_curIdx == m_markers.Count())
            {
                return false;
            }
            return true;
        }

        public virtual void Reset()
        {
            m_curIdx = -1;
        }

    }
}
