/*
 * Walks a trace collection by index. The base enumerator visits every slot, one subclass skips
 * empty traces, and another also skips hidden ones. Each enumerable returns a fresh enumerator per
 * GetEnumerator call. Every step reads Number and GetTrace from the live collection, so changes
 * made during a walk are seen.
 */
using System.Collections;

namespace RalleLin.Data
{
	public class TraceEnumerator : IEnumerator
	{
        
		protected ITraceCollection m_traces;
		protected int _currentIndex;

		/// <summary>
		/// An index of -1 marks the position before the first trace.
		/// </summary>
		protected void Invalidate()
		{
			_currentIndex = -1;
		}

		public TraceEnumerator( ITraceCollection traces )
		{
			m_traces = traces;
			Invalidate();
		}

		#region IEnumerator Members

		/// <summary>
		/// Current will return null if it is currently in an invalid
		/// state. This can happen if the IEnumerator has been created
		/// but MoveNext has not yet been called or MoveNext has returned false.
		/// </summary>
		public object Current
		{
			get
			{
				// Casting -1 to uint gives the largest unsigned value, so the single comparison
				// covers both the not-started and the past-the-end cases.
				if( (uint)_currentIndex >= m_traces.Number )
				{
					return null;
				}
				else
				{
					return m_traces.GetTrace( _currentIndex );
				}

			}
		}
			
		public virtual bool MoveNext()
		{
			++_currentIndex;
			// The walk ends when the index reaches Number exactly; an empty collection ends on the
			// first call.
			if( _currentIndex == m_traces.Number )
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public virtual void Reset()
		{
			Invalidate();
		}

		#endregion
	}

	public class NonEmptyTraceEnumerator : TraceEnumerator
	{
		public NonEmptyTraceEnumerator( ITraceCollection traces ) : base(traces) { }

		public override bool MoveNext()
		{
			++_currentIndex;
			// Skips traces marked Empty, stopping at Number when no non-empty trace is left.
			while( ( _currentIndex < m_traces.Number ) && m_traces.GetTrace( _currentIndex ).Empty )
			{
				++_currentIndex;
			}

			if( _currentIndex == m_traces.Number )
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}

	public class NonEmptyVisibleTraceEnumerator : TraceEnumerator
	{
		public NonEmptyVisibleTraceEnumerator( ITraceCollection traces ) : base(traces) { }

		public override bool MoveNext()
		{
			++_currentIndex;
			// A trace is skipped when it is empty or its Show flag is false.
			while( ( _currentIndex < m_traces.Number ) && ( m_traces.GetTrace( _currentIndex ).Empty || !m_traces.GetTrace( _currentIndex ).Show ) )
			{
				++_currentIndex;
			}

			if( _currentIndex == m_traces.Number )
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}

	public class TraceEnumerable : IEnumerable
	{
		private ITraceCollection traces;

		public TraceEnumerable( ITraceCollection inputTraces ) 
		{
			traces = inputTraces;
		}

		#region IEnumerable Members

		public virtual IEnumerator GetEnumerator()
		{
			return new TraceEnumerator( traces );
		}

		#endregion
	}

	public class NonEmptyTraceEnumerable : IEnumerable
	{
		ITraceCollection traces;

		public NonEmptyTraceEnumerable( ITraceCollection inputTraces )
		{
			traces = inputTraces;
		}

		#region IEnumerable Members

		public virtual IEnumerator GetEnumerator()
		{
			return new NonEmptyTraceEnumerator( traces );
		}

		#endregion
	}

	public class NonEmptyVisibleTraceEnumerable : IEnumerable
	{
		ITraceCollection traces;

		public NonEmptyVisibleTraceEnumerable( ITraceCollection inputTraces )
		{
			traces = inputTraces;
		}

		#region IEnumerable Members

		public virtual IEnumerator GetEnumerator()
		{
			return new NonEmptyVisibleTraceEnumerator( traces );
		}

		#endregion
	}
}
