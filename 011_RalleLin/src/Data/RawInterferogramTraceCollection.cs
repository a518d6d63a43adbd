/*
 * Keeps raw interferogram traces on one chosen y unit. The flag starts out as Counts, and
 * switching it converts them to Percent. Any other TraceDataWithArray has its scale factor reset
 * to 1 and its offset to 0.
 */
namespace RalleLin.Data
{
	public class RawInterferogramTraceCollection : TraceCollection
	{
		private bool m_scaleIgramToPercent;

		protected override void UpdateTraceMetaData(ITraceData trace)
		{
			if( trace.IsRawInterferogram() )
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
               if(trace is TraceDataWithArray)
               {
                  ((TraceDataWithArray)trace).ScaleFactor = 1.0;
                  ((TraceDataWithArray)trace).Offset = 0.0;
               }
			}
		}

		public RawInterferogramTraceCollection() : base()
		{
			m_scaleIgramToPercent = false;
		}

		public RawInterferogramTraceCollection(uint capacity) : base(capacity)
		{
			m_scaleIgramToPercent = false;
		}

		/// <summary>
		/// Returns early when the flag is unchanged. Otherwise only the raw interferogram traces
		/// already held are converted again.
		/// </summary>
		public void EnableScalingOfRawInterferograms( bool enable )
		{
			if( m_scaleIgramToPercent == enable )
				return;

			m_scaleIgramToPercent = enable;

			foreach( Trace trace in this )
			{								
				if( trace.data.IsRawInterferogram() )
				{
					UpdateTraceMetaData( trace.data );
				}
			}
		}
	}
}
