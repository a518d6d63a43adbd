/*
 * Exposes one float array of a native spectrum as an IList<float> by raw pointer access. ViewData
 * picks the array from the spectrum's current contents by kind, and Length and Count take the
 * spectrum's length. The indexer, search, clear, copy and enumeration go through these two on each
 * call rather than holding a pointer. Size-changing members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SelteTia
{
    /// <summary>
    /// List view of one array of a native spectrum (values, x or phase). It reads the spectrum's
    /// current array on every access, so it stays valid when the spectrum is resized. The number
    /// of elements is the spectrum's length; elements can be changed but not added or removed.
    /// </summary>
    public unsafe class ArrayWrapper : IList<float>
    {
        public enum ArrayKind
        {
            Value,
            X,
            Phi
        }

        private readonly SpectrumStruct m_spectrum;

        private readonly ArrayKind m_kind;

        public ArrayWrapper(SpectrumStruct spectrum, ArrayKind kind)
        {
            m_spectrum = spectrum;
            m_kind = kind;
        }

        public float* ViewData()
        {
            spectrum_t* spec = m_spectrum.Contents();
            switch (m_kind)
            {
                case ArrayKind.X:
                    return spec->x;
                case ArrayKind.Phi:
                    return spec->phi;
                // Value and any other kind fall through to the intensity array I.
                default:
                    return spec->I;
            }
        }

        public uint Length
        {
            // A null array counts as empty, so a spectrum without this array gives Length 0 and
            // every index fails CheckIndex.
            get { return null == ViewData() ? 0u : m_spectrum.Contents()->length; }
        }

        public int Count
        {
            get { return (int)Length; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public float this[int index]
        {
            get
            {
                CheckIndex(index);
                return ViewData()[index];
            }
            set
            {
                CheckIndex(index);
                ViewData()[index] = value;
            }
        }

        private void CheckIndex(int index)
        {
            // Indices run from 0 to Count - 1; with Count 3, index 3 or -1 throws before the
            // native memory is touched.
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }

        public int IndexOf(float item)
        {
            float* data = ViewData();
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                // Exact float comparison: NaN is never found, and 0f matches -0f.
                if (data[i] == item)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Contains(float item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Sets every element to zero; the length stays.
        /// </summary>
        public void Clear()
        {
            float* data = ViewData();
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                data[i] = 0f;
            }
        }

        public void CopyTo(float[] array, int arrayIndex)
        {
            float* data = ViewData();
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                // Copies Count elements into array, starting at arrayIndex; the caller provides
                // the room.
                array[arrayIndex + i] = data[i];
            }
        }

        public IEnumerator<float> GetEnumerator()
        {
            // Count is taken once and each element goes through the indexer, so a spectrum that
            // shrinks during enumeration makes it throw ArgumentOutOfRangeException.
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(float item)
        {
            throw new NotSupportedException("The size of a native spectrum array is set by the spectrum.");
        }

        public void Insert(int index, float item)
        {
            throw new NotSupportedException("The size of a native spectrum array is set by the spectrum.");
        }

        public bool Remove(float item)
        {
            // Remove throws instead of returning false, as elements cannot be taken out.
            throw new NotSupportedException("The size of a native spectrum array is set by the spectrum.");
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException("The size of a native spectrum array is set by the spectrum.");
        }
    }
}
