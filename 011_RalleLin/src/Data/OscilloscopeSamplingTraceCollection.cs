/*
 * Keeps oscilloscope-sampling traces on one chosen y unit. The flag starts out as Counts, and
 * switching it converts those traces to Percent. Any other TraceDataWithArray is reset to scale
 * factor 1 and offset 0.
 */
namespace RalleLin.Data
{
	public class OscilloscopeSamplingTraceCollection : TraceCollection
	{
		private bool m_scaleIgramToPercent;

		protected override void UpdateTraceMetaData(ITraceData trace)
		{
			if( trace.IsOscilloscopeSampling() )
			{
				if( m_scaleIgramToPercent )
				{
					trace.ConvertYAxisDataTo( new Percent() );
				}
				else
				{
					trace.ConvertYAxisDataTo( new Counts() );
				}
			}
			else
			{
				if( trace is TraceDataWithArray )
				{
				   ((TraceDataWithArray)trace).ScaleFactor = 1.0;
				   ((TraceDataWithArray)trace).Offset = 0.0;
				}
			}
		}

		public OscilloscopeSamplingTraceCollection() : base()
		{
			m_scaleIgramToPercent = false;
		}

		public OscilloscopeSamplingTraceCollection(uint capacity) : base(capacity)
		{
			m_scaleIgramToPercent = false;
		}

		/// <summary>
		/// Returns early when the flag is unchanged. Otherwise only the oscilloscope-sampling
		/// traces already held are converted again.
		/// </summary>
		public void EnableScalingOfOscilloscopeSamplings( bool enable )
		{
			if( m_scaleIgramToPercent == enable )
				return;

			m_scaleIgramToPercent = enable;

			foreach( Trace trace in this )
			{								
				if( trace.data.IsOscilloscopeSampling() )
				{
					UpdateTraceMetaData( trace.data );
				}
			}
		}
	}
}
