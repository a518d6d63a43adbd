/*
 * Keeps interferogram traces on one chosen y unit. Interferograms are converted to Percent or to
 * Counts according to a flag that starts out as Percent. Any other TraceDataWithArray is reset to
 * scale factor 1 and offset 0.
 */
namespace RalleLin.Data
{
	public class InterferogramTraceCollection : TraceCollection
	{
		private bool m_scaleIgramToPercent;

		protected override void UpdateTraceMetaData(ITraceData trace)
		{
			if( trace.IsInterferogram() )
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
               if (trace is TraceDataWithArray)
               {
                  ((TraceDataWithArray)trace).ScaleFactor = 1.0;
                  ((TraceDataWithArray)trace).Offset = 0.0;
               }
			}
		}

		public InterferogramTraceCollection() : base()
		{
			m_scaleIgramToPercent = true;
		}

		public InterferogramTraceCollection( uint capacity ) : base( capacity )
		{
			m_scaleIgramToPercent = true;
		}

		/// <summary>
		/// Nothing happens when the flag is unchanged. Otherwise only the interferogram traces
		/// already held are converted again.
		/// </summary>
		public void EnableScalingOfInterferograms( bool enable )
		{
			if( m_scaleIgramToPercent == enable )
				return;

			m_scaleIgramToPercent = enable;

			foreach( Trace trace in this )
			{				
				if( trace.data.IsInterferogram() )
				{
					UpdateTraceMetaData( trace.data );
				}
			}
		}
	}
}
